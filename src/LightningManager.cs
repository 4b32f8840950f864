/*
 * A lightning manager that hands each activated weapon the next opponent from a queue built at
 * Start, so successive strikes go to different characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightningManager : WeaponManager {

	/// <summary>
	/// Filled once in Start with every character except the owner; each activation removes one.
	/// </summary>
	private Queue<GameObject> opponents = new Queue<GameObject>();

	protected override void Start ()
	{
		base.Start ();
		foreach (var cd in RaceController.instance.characterList) {
			if (cd.gameObject.GetPhotonView().viewID != ownerViewID) {
				opponents.Enqueue(cd.gameObject);
			}
		}
	}

	protected override void ActivateOneWeapon() {		
		var go = weaponPool.Dequeue();
		GameObject opponent = null;
		// Once every opponent has been used, later weapons are activated with a null target.
		if (opponents.Count > 0) {
			opponent = opponents.Dequeue();
		}
		go.GetComponent<LightningWeapon>().Activate(ownerCharacterGO, opponent);
		SoundController.instance.PlaySound(soundOnActivateEnum, this.gameObject);
	}
}
