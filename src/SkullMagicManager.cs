using UnityEngine;

/// <summary>
/// Each shot homes on whoever is in first place when it is fired.
/// </summary>
public class SkullMagicManager : HomingWeaponManager {

	
	protected override void ActivateOneWeapon () {
		GameObject go = weaponPool.Dequeue();
		GameObject targetGO = RaceController.instance.GetCharacterGOInFirst(ownerCharacterGO);
		go.GetComponent<HomingWeapon>().Activate(ownerCharacterGO, targetGO);
		
		// this will be on the WeaponManager.gameObject, so when it destorys, I shouldn't be audible, which is good
		SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
	}	
}
