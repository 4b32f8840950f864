/*
 * Activates the next pooled LightningDroneWeapon against the target RaceController picks for the
 * owner, then plays the activation sound.
 */
using UnityEngine;

public class LightningDroneManager : WeaponManager {

	protected override void ActivateOneWeapon() {
		var go = weaponPool.Dequeue();
		var characterGoToAttack = RaceController.instance.GetCharacterGOToAttack(ownerCharacterGO);
		go.GetComponent<LightningDroneWeapon>().Activate(ownerCharacterGO, characterGoToAttack);
		SoundController.instance.PlaySound(soundOnActivateEnum, this.gameObject);
	}
}
