/*
 * A slowing projectile on the inherited arc that is destroyed on any ground, hazard or character
 * hit. Ground and hazard hits play an impact effect first. A character hit attaches a slow effect,
 * tints the character, then applies the base attack. On destruction it spawns an effect and plays
 * a sound, skipping both while the game is exiting.
 */
using UnityEngine;

public class SlowGunWeapon : ProjectileWeapon {

	public GameObject destroyPS;
	public GameObject attachCharacterPSPRefab;
	
	protected override void OnCollideHazard(GameObject hazardGO) {
		// play thud ps
		PlayHitGroundOrHazardPS(hazardGO, transform.position);
		Destroy(gameObject);
	}
		
	protected override void OnCollideGround(GameObject groundGO) {
		PlayHitGroundOrHazardPS(groundGO, transform.position);
		
		Destroy(gameObject);
	}
	
	protected override void AttackCharacter (GameObject characterGO) {
		
		
		// add a slow ps on the character
		GameObject go = Instantiate(attachCharacterPSPRefab, characterGO.transform.position, Quaternion.identity) as GameObject;
		
		// attach it to the character
		CharacterDirector cd = characterGO.GetComponent<CharacterDirector>();
		bool ps = true;
		cd.AttachPS(go, ps);

		cd.characterColor.ChangeColor(new Color(0.734375f, 1f, 0f), slowDuration, 1, true);
			
		base.AttackCharacter(characterGO);
		
	}
	
	protected override void OnCollideCharacter(GameObject characterGO) {
		base.OnCollideCharacter(characterGO);
		Destroy(gameObject);
		
	}
	
	protected override void OnDestroy() {
		// While the game is exiting, no effect or sound is created during teardown.
		if(Weapon.isExiting){
			return;
		}
		
		if(destroyPS != null){
			Instantiate(destroyPS, transform.position, Quaternion.identity);
		}
		
		SoundController.instance.PlaySound(playSoundOnDestroy, transform.position);
	}
}
