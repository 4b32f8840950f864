using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Mines are spawned over the network one at a time, each dropped at the ground under the owner
/// rather than pooled locally.
/// </summary>
public class MineWeaponManager : WeaponManager {

	public string prefabName;
	
	// Use this for initialization
	protected override void Start(){
		// grab info
		object[] instantiationData = photonView.instantiationData;
		// The array is read by position: timestamp, owner view ID, weapon level; the same array is
		// passed on to every mine.
		double timestamp = (double)instantiationData[0];
		ownerViewID = (int)instantiationData[1];
		weaponLevel = (int)instantiationData[2];
		
		ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);
		
		creationTime = GetTimeToCreate(weaponLevel);
		WeaponController.instance.RegisterWeaponManager(this);
		
		StartCoroutine(WaitAndCreateWeapons());
		
	}
	
	IEnumerator WaitAndCreateWeapons(){
		
		// create pool
		weaponPool = new Queue<GameObject>();
		
		int numberToCreate = GetNumberToCreate(weaponLevel);
		for(int i = 0; i < numberToCreate; i ++){
			
			// If the owner is gone the loop still runs its count but spawns nothing and does not
			// wait.
			if(ownerCharacterGO == null){
				continue;
			}
		
			Vector3 spawnPosition = ownerCharacterGO.transform.position;
		
			//Bit shift the index of the layer (11) to get a bit mask
			int layerMask = 1 << 11;
			
			//--- use raycast with only object layer ---
			Ray iRay = new Ray(spawnPosition, Vector3.down);
			RaycastHit iHit;
			// Only layer 11 is hit, up to 50 units down; a miss leaves the mine 100 units below
			// the owner.
			Physics.Raycast(iRay, out iHit, 50, layerMask);
			
            // collider prefab deosn't have rigidbody, use rayhit instead
			Vector3 minePosition = spawnPosition - new Vector3(0,100,0);
         		if (iHit.collider != null) {
				minePosition = iHit.point;
			}	
			//---
			
			GameObject go = null;
			// Only the owning client spawns; PhotonNetwork.Instantiate replicates the mine to the
			// others.
			if(photonView.isMine){
				
				object[] mineInstantiationInfo = photonView.instantiationData;
				
				go = PhotonNetwork.Instantiate(prefabName, 
										minePosition, 
										Quaternion.identity, 0, mineInstantiationInfo);
			}
			
			// shorten the kill time when several mines are created
			// couldnt do this earlier as killTime is only initialized in the Instantiate line
			if(go != null){
				MineWeapon mineWeapon = go.GetComponent<MineWeapon>();
				if(mineWeapon != null && numberToCreate > 1){
					float globalKillTime = mineWeapon.killTime;
					float K = 10;
					// With several mines each lives shorter: 3 mines keep 10/13 of killTime, about
					// 77%.
					mineWeapon.killTime = globalKillTime * (K / (K + numberToCreate));
				}
			}
			
			SoundController.instance.PlaySound(soundOnFirstSiteEnum, ownerCharacterGO.transform.position);

			yield return new WaitForSeconds(creationTime);
			
		}
		
	}
}
