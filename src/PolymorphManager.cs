using UnityEngine;
using System.Collections;

/// <summary>
/// Fires one chicken curse at every other racer at the same moment.
/// </summary>
public class PolymorphManager : WeaponManager {

	protected override void Start(){
		// grab info
		object[] instantiationData = photonView.instantiationData;
		double timestamp = (double)instantiationData[0];
		ownerViewID = (int)instantiationData[1];
		weaponLevel = (int)instantiationData[2];
		
		activationTime = timestamp + WeaponManager.timeToActivate;
		creationTime = GetTimeToCreate(weaponLevel);
		
		ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);
		
		// register with weapon controller
		WeaponController.instance.RegisterWeaponManager(this);
		
		// create pool
		weaponPool = new System.Collections.Generic.Queue<GameObject>();
		
		// will create a weapon for each other person in the race
		int numberOfCharacters = RaceController.instance.characterList.Count - 1;
		Debug.Log("Ball and chain will " + numberOfCharacters + " characters");
		
		for(int i = 0; i < numberOfCharacters; i ++){
			GameObject go = Instantiate(weaponPrefab) as GameObject;
			
			// add it to the pool and register it
			weaponPool.Enqueue(go);
			Weapon weapon = go.GetComponent<Weapon>();
			weapon.Initialize(this, ownerCharacterGO.GetPhotonView().viewID, weaponLevel);
			WeaponController.instance.RegisterWeapon(weapon);
			
		}
		
		// register a death listener
		CharacterDirector cd = ownerCharacterGO.GetComponent<CharacterDirector>();
		// Both handlers must be removed in OnDestroy, or the owner keeps calling into a destroyed
		// manager.
		cd.characterDeathDelegate += HandleCharacterDeath;
		cd.characterSlowedDelegate += HandleCharacterSlowed;
		
		StartCoroutine(ActivateWeaponTimer());
		
	}
	
	protected override void OnDestroy(){
		if(ownerCharacterGO != null){
			// unregister listeners
			CharacterDirector cd =  ownerCharacterGO.GetComponent<CharacterDirector>();	
			if(cd != null){
				cd.characterDeathDelegate -= HandleCharacterDeath;
				cd.characterSlowedDelegate -= HandleCharacterSlowed;
			}
		}
		
		base.OnDestroy();
	}
	
	protected override void Activate () {
		// instead of creating one at a time, we're gonna fire the whole loaded pool at once
		
		foreach(CharacterState cs in RaceController.instance.characterList){
			GameObject go = ((Component)cs).gameObject;
			
			// don't attack yourself
			if(go.GetPhotonView().viewID == ownerViewID){
				continue;
			}
			// If the racer list grew after Start the pool runs short and Dequeue throws.
			GameObject weapon = weaponPool.Dequeue();
			PolymorphWeapon polyWeapon = weapon.GetComponent<PolymorphWeapon>();
			polyWeapon.Activate(go);
		}
	}
}
