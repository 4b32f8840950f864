/*
 * Activates the next pooled IceMagicWeapon against the target RaceController picks for the owner,
 * then plays the activation sound.
 */
using UnityEngine;

public class IceMagicManager : WeaponManager {

	protected override void ActivateOneWeapon() {
		var go = weaponPool.Dequeue();
		var characterGoToAttack = RaceController.instance.GetCharacterGOToAttack(ownerCharacterGO);
		go.GetComponent<IceMagicWeapon>().Activate(ownerCharacterGO, characterGoToAttack);
		SoundController.instance.PlaySound(soundOnActivateEnum, this.gameObject);
	}
}
