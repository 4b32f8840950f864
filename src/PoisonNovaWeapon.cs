/*
 * A poison bolt launched from its owner at a given angle that moves in a straight line in the XY
 * plane until it hits a character or its timer runs out. A hit attaches a sickness effect 1.7
 * units above the target, tints the target, then applies the base attack, and the bolt is
 * destroyed. Ground and hazard contacts do nothing. Unless the game is exiting, destruction leaves
 * a burst effect at the bolt's position.
 */
using UnityEngine;

public class PoisonNovaWeapon : Weapon {

	public ParticleSystem ps1;
	public ParticleSystem ps2;
	
	public GameObject destroyPSPrefab;
	public GameObject sickPSPrefab;
	
	public float speed = 25.0f;
	/// <summary>
	/// Counts down only while simulate is true, so an inactive pooled bolt keeps its full lifetime
	/// until Activate.
	/// </summary>
	public float destroyTimer = 1.95f;
	
	private Vector3 direction;
	
	public void Activate(GameObject characterGO, float angle) {
		
		// from base weapon
		transform.position = characterGO.transform.position + spawnOffset;
		weaponVisualsGO.SetActive(true);
		
		// set Z position
		SetWeaponZOnActivate(weaponVisualsGO, characterGO);
		weaponCollider.enabled = true;
		simulate = true;
		
		ps1.Play();
		ps2.Play();
		// Rotating up about the z axis: angle 0 flies straight up, and 90 flies toward negative x.
		direction = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up;
		
		SoundController.instance.PlaySound(playSoundOnActivate, transform.position);
	}
	
	protected override void Update () {
		if(!simulate){
			return;	
		}
		destroyTimer -= Time.deltaTime;
		if(destroyTimer <= 0){
			Destroy(gameObject);	
		}
		
		transform.position += Time.deltaTime * speed * direction;
		
	}
	
	protected override void OnCollideCharacter(GameObject characterGO) {
		base.OnCollideCharacter(characterGO);
		Destroy(gameObject);
	}
	
	protected override void AttackCharacter (GameObject characterGO) {
		
		GameObject go = Instantiate(sickPSPrefab, characterGO.transform.position + 1.7f * Vector3.up, Quaternion.identity) as GameObject;
		
		// attach it to the character
		CharacterDirector cd = characterGO.GetComponent<CharacterDirector>();
		bool ps = false;
		// false is passed here, while SlowGunWeapon passes true for its own effect.
		cd.AttachPS(go, ps);

		cd.characterColor.ChangeColor(new Color(0.734375f, 1f, 0f), slowDuration, 1, true);
		
		base.AttackCharacter(characterGO);
	}
	
	protected override void OnCollideGround(GameObject groundGO) {
		// it shouldnt collide with ground
	}
	
	protected override void OnCollideHazard(GameObject hazardGO) {
		// it shouldnt collide with hazards
	}
	
	protected override void OnDestroy() {
		// only play on destroy if it was a regular destroy, not an accidental kill
		if(!Weapon.isExiting){
			GameObject go = Instantiate(destroyPSPrefab, transform.position, Quaternion.identity) as GameObject;
		}
		base.OnDestroy();
	}

}
