/*
 * A magic orb that flies right at constant speed, weaves up and down on a sine wave around its
 * activation height, and destroys itself after goTime. Touching a character spawns an explosion
 * and attacks every object tagged Character within attackRadius, without destroying the orb. The
 * visuals tilt to follow the wave's slope, and GetWeaponInfo adds the radius and active time to
 * the base stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlowMagicWeapon : Weapon {

	public GameObject explosionPrefab;
	
	public float forwardSpeed = 45.0f;
	public float verticalDivergence = 3.0f;
	public float sinSpeed = 8.0f;
	public float goTime = 4.0f;
	public float attackRadius = 3;
	
	public ParticleSystem[] psPlayOnActivate;
	
	float sinTimer;
	
	float yPosAtActivate;
	
	private float autoDestroyTimer;
	
	public override void Activate(GameObject characterGO) {
		
		base.Activate (characterGO);
		
		yPosAtActivate = transform.position.y;
		autoDestroyTimer = goTime;
		
		foreach(ParticleSystem ps in psPlayOnActivate){
			ps.Play();	
		}
	}
	
	protected override void Update () {
		
		base.Update();
		
		if(!simulate){
			return;	
		}
		
		autoDestroyTimer -= Time.deltaTime;
		if(autoDestroyTimer <= 0){
			Destroy(gameObject);	
		}
		
		sinTimer += Time.deltaTime * sinSpeed;
			
		Vector3 pos = transform.position + forwardSpeed * Time.deltaTime * Vector3.right;
		// Height is recomputed from the stored activation y instead of being incremented, so no
		// drift builds up; with verticalDivergence 3 the orb swings between 3 above and 3 below.
		pos.y = yPosAtActivate + Mathf.Sin(sinTimer) * verticalDivergence;
		transform.position = pos;
		
		/* --- Rotate Magic Orb in animation --- */
		
		Vector3 direction = new Vector3(1f, Mathf.Cos(sinTimer), 0);
		Quaternion newRot = Quaternion.LookRotation(direction, new Vector3(0, 0, -1));
		// Zeroing x and y leaves only the z and w parts of the look rotation, so the visuals roll
		// within the screen plane.
		newRot.x = 0;
		newRot.y = 0;
	
		weaponVisualsGO.transform.rotation = newRot * Quaternion.AngleAxis(90, Vector3.forward);
		
	}
	
	
	
	protected override void OnCollideCharacter(GameObject characterGO) {
		
		// play the collideCharacter sound
		SoundController.instance.PlaySound(playSoundOnCollideCharacter, transform.position);
		DoAOEAttack();
		
	}
	
	protected void DoAOEAttack () {
		if(explosionPrefab != null){
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		}
		
		// go thru a list of characters within AOE range and attack them
		Collider[] characterList = Physics.OverlapSphere(transform.position, attackRadius);
		
		foreach(Collider c in characterList){
			if(c.gameObject.tag == "Character"){
				AttackCharacter(c.gameObject);
			}
		}
	}
	
	public override Dictionary<string, object> GetWeaponInfo(){
		Dictionary<string, object> returnInfo = base.GetWeaponInfo();
		
		returnInfo.Add(WeaponStatType.attackRadius.ToString(), attackRadius);
		returnInfo.Add(WeaponStatType.activeTime.ToString(), goTime);
		
		return returnInfo;
	}
}
