/*
 * Activates the next pooled HomingWeapon against the target RaceController picks for the owner,
 * then plays the activation sound.
 */
using UnityEngine;

public class HomingWeaponManager : WeaponManager {

	protected override void ActivateOneWeapon() {
		var go = weaponPool.Dequeue();
		var characterGoToAttack = RaceController.instance.GetCharacterGOToAttack(ownerCharacterGO);
		go.GetComponent<HomingWeapon>().Activate(ownerCharacterGO, characterGoToAttack);
		SoundController.instance.PlaySound(soundOnActivateEnum, this.gameObject);
	}
}
