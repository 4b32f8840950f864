/*
 * Turns a target into a chicken. Activate parents a summoning effect to the target, plays the
 * activation sound after a random delay of up to 0.35 seconds, and attacks about one second later.
 * Only the client owning the target's view applies the hit. An affectable target keeps the weapon,
 * with its visuals and collider enabled, on top of it until that target respawns; otherwise the
 * weapon is destroyed straight away. Collisions are ignored, and destruction spawns an effect
 * unless the game is exiting.
 */
using UnityEngine;
using System.Collections;

public class PolymorphWeapon : Weapon {
	
	public AudioClip chickenSound;
	
	public GameObject summonChickenPS;
	public GameObject createChickenPS;
	public GameObject destroyPS;
	
	public override void Activate(GameObject characterGO) {
		
		GameObject go = Instantiate(summonChickenPS, characterGO.transform.position + 4 * Vector3.back, Quaternion.identity) as GameObject;
		go.transform.parent = characterGO.transform;
		StartCoroutine(WaitAndAttack(characterGO));
		
		StartCoroutine(PlayActivateSound(Random.Range(0, 0.35f), characterGO));
	}
	
	private IEnumerator PlayActivateSound(float wait, GameObject characterGO){
		yield return new WaitForSeconds(wait);
		SoundController.instance.PlaySound(playSoundOnActivate, characterGO.gameObject);
	}
	
	private IEnumerator WaitAndAttack(GameObject characterGO){
		// Counts down by frame time, so the attack fires on the first frame after a full second
		// has passed.
		float timer = 1;
		
		while(timer > 0){
			yield return null;
			timer -= Time.deltaTime;
		}
		
		AttackCharacter (characterGO);
	}
		
	protected override void AttackCharacter (GameObject characterGO) {
		bool wait = false;
		
		CharacterState cs = characterGO.GetComponent<CharacterState>();
		// i think we need to wait instead of just destroying
		if(cs != null){
			
			// A dead, invincible, finished or mounted target, or one with no CharacterState,
			// leaves wait false: the hit call still runs, but the weapon is then destroyed instead
			// of staying.
			if(	cs.characterLife == CharacterLife.Dead || 
				cs.invincibilityTimer > 0 ||
				cs.hasCrossedFinishLine ||
				cs.characterLife == CharacterLife.Mounted)
			{
				
			} else {
				wait = true;
			}
		}
		
		if(collideOwner || characterGO.gameObject.GetPhotonView().viewID != ownerViewID){
			if(characterGO.GetPhotonView().isMine) {
				CharacterDirector cd = RaceController.instance.playerList[characterGO.GetPhotonView().viewID];
				if(cd != null){
					cd.characterState.AttackCharacter(this, 1);
				}
			}
		}
		
		if(!wait){
			Destroy(gameObject);
		} else {
			// HandleCharacterRespawn unsubscribes itself before destroying the weapon, so the
			// delegate keeps no handler for a destroyed object.
			characterGO.GetComponent<CharacterDirector>().characterRespawnDelegate += HandleCharacterRespawn;
			
			transform.position = characterGO.transform.position + 0.2f * Vector3.up;
			if(weaponVisualsGO != null){
				weaponVisualsGO.SetActive(true);
			}
			weaponCollider.enabled = true;
			Invoke("PlayChickenSound", Random.Range(0, 0.35f));
			if(createChickenPS != null){
				GameObject go = Instantiate(createChickenPS, transform.position + Vector3.up, Quaternion.identity) as GameObject;
			}
		}
		
	}
	
	void PlayChickenSound(){
		SoundController.instance.PlaySound(chickenSound, gameObject.transform.position);
	}
	
	void HandleCharacterRespawn(CharacterDirector cd){
		cd.characterRespawnDelegate -= HandleCharacterRespawn;
		Destroy(gameObject);
	}
	
	protected override void OnCollisionEnter (Collision collision) {
		// do nothing (don't destroy), when it hits a character instead
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		if(Weapon.isExiting){
			return;
		}
		
		Instantiate(destroyPS, transform.position + Vector3.up, Quaternion.identity);
	}
}
