/*
 * Fires a pooled volley of slow projectiles from a gun model carried by the owner. Start reads the
 * timestamp, owner view ID and level from the network instantiation data. It then builds and
 * registers the pool, spawns the gun for the owner to track, and subscribes to the owner's death
 * and slow events before starting the activation timer. Once firing begins, CreateWeapons launches
 * one projectile per creationTime with a muzzle flash and removes the gun when the pool is empty.
 * An attack on the owner removes the gun and every unfired projectile, and destroying the manager
 * also removes the gun and the subscriptions.
 */
using UnityEngine;
using System.Collections;

public class SlowGunWeaponManager : WeaponManager {

	public GameObject slowGunPrefab;
	
	protected GameObject gunObject;
	protected SlowGunGun gunScript;
	
	
	protected override void Start(){
		// grab info
		object[] instantiationData = photonView.instantiationData;
		double timestamp = (double)instantiationData[0];
		ownerViewID = (int)instantiationData[1];
		weaponLevel = (int)instantiationData[2];
		
		// Activation is keyed to the timestamp carried in the instantiation data rather than to
		// when Start runs locally.
		activationTime = timestamp + WeaponManager.timeToActivate;
		creationTime = GetTimeToCreate(weaponLevel);
		
		ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);
		
		// register with weapon controller
		WeaponController.instance.RegisterWeaponManager(this);
		
		// create pool
		weaponPool = new System.Collections.Generic.Queue<GameObject>();
		
		// create weapons
		int numberToCreate = GetNumberToCreate(weaponLevel);
		for(int i = 0; i < numberToCreate; i ++){
			GameObject go = Instantiate(weaponPrefab) as GameObject;
			
			// add it to the pool and register it
			weaponPool.Enqueue(go);
			Weapon weapon = go.GetComponent<Weapon>();
			weapon.Initialize(this, ownerCharacterGO.GetPhotonView().viewID, weaponLevel);
			WeaponController.instance.RegisterWeapon(weapon);
			
		}
		SoundController.instance.PlaySound(soundOnFirstSiteEnum, gameObject);
		
		// track the gun object
		// instantiate the gun object
		CharacterDirector cd = ownerCharacterGO.GetComponent<CharacterDirector>();		
		if(cd != null){
			GameObject go = Instantiate(slowGunPrefab) as GameObject;
			
			if(go != null){
				cd.TrackThisWeapon(go, true);
				gunScript = go.GetComponent<SlowGunGun>();
			}
			
			gunObject = go;
		}
		
		
		
		// register a death listener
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
		
		if(gunObject != null){
			Destroy(gunObject);
		}
		
		base.OnDestroy();
	}
	
	protected override void DeactivateOnCharacterAttack () {
		// destroy the gun on attack
		if(gunObject != null){
			Destroy(gunObject);
		}
		while(weaponPool.Count > 0){
			Destroy(weaponPool.Dequeue());
		}
		weaponPool.Clear();
		
		base.DeactivateOnCharacterAttack();
		
	}
	
	protected override IEnumerator CreateWeapons () {
		while(weaponPool.Count > 0){
			
			ActivateOneWeapon();
			creationTimer = creationTime;
			// With 3 projectiles and a creationTime of 0.5, shots fire at 0, 0.5 and 1.0 seconds,
			// then one more wait ends the loop and the gun is destroyed at 1.5.
			while(creationTimer > 0){
				yield return null;
				creationTimer -= Time.deltaTime;
			}
			
		}
		
		if(gunObject != null){
			Destroy(gunObject);
		}
		
	}
	
	protected override void ActivateOneWeapon () {
		
		if(gunScript != null){
			gunScript.muzzleFlash.Emit(3);
		}
		
		base.ActivateOneWeapon();
		
	}
	
	
}
