/*
 * Spawns one zeppelin weapon for each opponent of the owning character. Start reads the activation
 * time, owner view ID and level from the Photon instantiation data. It returns without error if
 * the photonView, owner or CharacterDirector is missing. Otherwise it fills the pool, subscribes
 * to the owner's delegates and starts ActivateWeaponTimer. Activate then takes one pooled weapon
 * per non-owner character and sends it at that character. OnDestroy removes the delegate
 * subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TarZeppelinWeaponManager : WeaponManager {

	protected override void Start(){	
		if(photonView == null)
			return;

		object[] instData   = photonView.instantiationData;

		double timeToActivate 	= (double) instData[0];
		ownerViewID 			= (int) instData[1];
		weaponLevel 			= (int) instData[2];

		activationTime 		= timeToActivate + WeaponManager.timeToActivate;
		creationTime 		= GetTimeToCreate(weaponLevel);

		ownerCharacterGO  = RaceController.instance.GetCharacterGOByViewID(ownerViewID);

		if(ownerCharacterGO == null)
			return;

		WeaponController.instance.RegisterWeaponManager(this);
		weaponPool = new Queue<GameObject>();

		// The pool holds all characters minus the owner, so 4 racers give 3 weapons, one per
		// target in Activate.
		int numberToCreate = RaceController.instance.characterList.Count - 1;
		for(int i = 0; i < numberToCreate; i++){
			if(ownerCharacterGO.GetPhotonView() == null)
				continue;

			GameObject newWeapon = Instantiate(weaponPrefab) as GameObject;
			weaponPool.Enqueue(newWeapon);
			
			Weapon weaponScript = newWeapon.GetComponent<Weapon>();
			// A prefab without a Weapon component stays in the pool but is neither initialized nor
			// registered.
			if(weaponScript == null)
				continue;

			weaponScript.Initialize(this, ownerCharacterGO.GetPhotonView().viewID, weaponLevel);
			WeaponController.instance.RegisterWeapon(weaponScript);
		}

		CharacterDirector charDirector = ownerCharacterGO.GetComponent<CharacterDirector>();
		if(charDirector == null)
			return;

		charDirector.characterDeathDelegate += HandleCharacterDeath;
		charDirector.characterSlowedDelegate += HandleCharacterSlowed;

		StartCoroutine(ActivateWeaponTimer());
	}

	/// <summary>
	/// Unsubscribing stops the owner's death or slow events from calling into a destroyed manager.
	/// </summary>
	protected override void OnDestroy(){
		base.OnDestroy();

		if(ownerCharacterGO != null){
			CharacterDirector charDirector = ownerCharacterGO.GetComponent<CharacterDirector>();
			if(charDirector != null){
				charDirector.characterDeathDelegate -= HandleCharacterDeath;
				charDirector.characterSlowedDelegate -= HandleCharacterSlowed;
			}
		}
	}

	protected override void Activate(){
		foreach(CharacterState character in RaceController.instance.characterList){
			GameObject characterToAttack = character.gameObject;

			// Skipping the owner means the number of dequeues matches the pool size computed in
			// Start.
			if(characterToAttack.GetPhotonView().viewID == ownerViewID)
				continue;

			GameObject weaponToActivate = weaponPool.Dequeue();
			ZeppelinWeapon weapon = weaponToActivate.GetComponent<ZeppelinWeapon>();
			weapon.Activate(characterToAttack);
		}
	}
}
