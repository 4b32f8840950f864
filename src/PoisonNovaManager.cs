/*
 * Fires the whole pool at once as a ring of poison bolts spread evenly around the owner and
 * removes the thrown-item visual. The activation boost runs 0.6 seconds later in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class PoisonNovaManager : CloseCombatWeaponManager {

	
	protected override void Start(){
		base.Start();
		
		thrownItemImage.GetComponent<ParticleSystem>().Play();
	}
	
	protected override void Activate () {
		
		StartCoroutine(WaitAndActivateBoost());
		
		if(thrownItemImage != null){
			Destroy(thrownItemImage);
		}
		
		int numberToCreate = weaponPool.Count;
		// Five bolts give 72 degree steps, firing at angles 0, 72, 144, 216 and 288.
		float degreesIncrement = 360f/numberToCreate;
	
		SoundController.instance.PlaySound(soundOnActivateEnum, ownerCharacterGO.transform.position);
		
		for(int i = 0; i < numberToCreate; i ++){
		
			GameObject go = weaponPool.Dequeue();
			PoisonNovaWeapon pnWeapon = go.GetComponent<PoisonNovaWeapon>();
			pnWeapon.Activate(ownerCharacterGO, i * degreesIncrement);
		}
	}
	
	protected IEnumerator WaitAndActivateBoost () {
		// we need this to wait till after activate
		
		yield return new WaitForSeconds(0.6f);
		
		if(boostOnActivate) {
			DoBoost();
		}
		
		
	}
	
	
}
