/*
 * Sets up a networked smoke-bomb weapon pool when the object starts. Start reads the activation
 * time and owner view ID from the Photon instantiation data and finds the owner's character. It
 * then creates a pool whose size depends on weaponLevel and registers each weapon with
 * WeaponController. After that it hooks the owner's death and slow delegates and activates one
 * smoke bomb right away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmokeScreenWeaponManager : WeaponManager {
	
	protected override void Start(){

		object[] instData   = photonView.instantiationData;

		// The instantiation data must hold a double at index 0 and an int view ID at index 1, or
		// these casts throw.
		double timeToActivate 	= (double) instData[0];
		ownerViewID 			= (int) instData[1];		

		// The shared WeaponManager delay is added to the sent time, so every client uses the same
		// activation moment.
		activationTime 		= timeToActivate + WeaponManager.timeToActivate;
		creationTime 	= GetTimeToCreate(weaponLevel);

		ownerCharacterGO  = RaceController.instance.GetCharacterGOByViewID(ownerViewID);

		WeaponController.instance.RegisterWeaponManager(this);
		weaponPool = new Queue<GameObject>();

		int numberToCreate = GetNumberToCreate(weaponLevel);
		// Each pooled weapon starts at the manager's position and is tied to the owner's view ID
		// and level before it is registered.
		for(int i = 0; i < numberToCreate; i++){
			GameObject newWeapon = Instantiate(weaponPrefab, transform.position, Quaternion.identity) as GameObject;
			weaponPool.Enqueue(newWeapon);
			
			Weapon weaponScript = newWeapon.GetComponent<Weapon>();
			weaponScript.Initialize(this, ownerCharacterGO.GetPhotonView().viewID, weaponLevel);

			WeaponController.instance.RegisterWeapon(weaponScript);
		}

		SoundController.instance.PlaySound(soundOnFirstSiteEnum, ownerCharacterGO.transform.position);

		CharacterDirector charDirector = ownerCharacterGO.GetComponent<CharacterDirector>();
		charDirector.characterDeathDelegate += HandleCharacterDeath;
		charDirector.characterSlowedDelegate += HandleCharacterSlowed;

		ActivateOneWeapon();
	}

	protected override void ActivateOneWeapon(){
		// If GetNumberToCreate returned 0, the queue is empty here and Dequeue throws
		// InvalidOperationException.
		GameObject weaponToActivate = weaponPool.Dequeue();
		weaponToActivate.GetComponent<SmokeBombWeapon>().Activate(ownerCharacterGO, activationTime);

		SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
	}
}
