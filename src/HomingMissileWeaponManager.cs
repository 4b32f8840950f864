/*
 * Activates the next pooled homing missile against the target RaceController picks for the owner,
 * then plays the activation sound.
 */
using UnityEngine;

public class HomingMissileWeaponManager : WeaponManager {
	protected override void ActivateOneWeapon() {
		var go = weaponPool.Dequeue();
		var characterGoToAttack = RaceController.instance.GetCharacterGOToAttack(ownerCharacterGO);
		go.GetComponent<HomingMissileWeaponScript>().Activate(ownerCharacterGO, characterGoToAttack);
		SoundController.instance.PlaySound(soundOnActivateEnum, this.gameObject);
	}
}
