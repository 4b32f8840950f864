/*
 * Throws pooled ninja stars one per call, each launched upward harder than the last, and shortens
 * their lifetime when a level creates more than two.
 */
using UnityEngine;

public class NinjaStarWeaponManager : WeaponManager {

	private float throwUpPower = 20;
	
	protected override void ActivateOneWeapon () {
		GameObject go = weaponPool.Dequeue();
		NinjaStarWeapon ninjastar = go.GetComponent<NinjaStarWeapon>();
		
		ninjastar.SetLaunchUpVelocity(throwUpPower);
		// The field persists across calls, so throws start at 20, then 25, 30 and so on.
		throwUpPower += 5;
		
		int numberToCreate = GetNumberToCreate(weaponLevel);
		if(numberToCreate > 2){
			float globalKillTime = ninjastar.killTime;
			float K = 15;
			// With 4 stars, killTime is scaled by 15/19, about 0.79.
			ninjastar.killTime = globalKillTime * (K / (K + numberToCreate));
		}
		
		ninjastar.Activate(ownerCharacterGO);
		
		// play sound on every throw, SoundController should prevent spam in short timeframe
		SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
		
	}	
}
