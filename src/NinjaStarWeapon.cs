/*
 * A projectile that spins about its z axis while following the inherited ballistic arc, attacks
 * characters it touches and embeds itself in ground. After a character hit it is destroyed only
 * when the target's invincibility timer has run out, so a shielded player leaves the star alive.
 * On ground contact it parents itself to the ground object, stops simulating and removes its
 * rigidbody and disables its collider so it stays stuck there. SetLaunchUpVelocity lets the
 * manager replace the starting upward speed before launch.
 */
using UnityEngine;

public class NinjaStarWeapon : ProjectileWeapon {

	public float rotationSpeed = 1f;
	
	protected override void Update () {
		// Returning before base.Update keeps both the arc and the spin frozen for pooled or
		// embedded stars.
		if(!simulate){
			return;	
		}
		
		base.Update();
		
		// star twisting rotation
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
											transform.localEulerAngles.y,
											transform.localEulerAngles.z + rotationSpeed * 100 * Time.deltaTime);
		
	}
	
	protected override void OnCollideCharacter(GameObject characterGO) {
		base.OnCollideCharacter(characterGO);
		
		base.AttackCharacter(characterGO);
		
		// check if the character was invincible
		CharacterDirector targetCharacter =
			RaceController.instance.playerList[characterGO.GetPhotonView().viewID];
		
		// don't destory star if hits shielded player
		if(targetCharacter.characterState.invincibilityTimer <= 0){
			Destroy(gameObject);
		}
		
	}
	
	protected override void PlayAttackCharacterPS ( GameObject characterGO, Vector3 position) {
		// instantiate the prefab
		
		if(CreatePSOnCharacterAttack != null){
			GameObject go = Instantiate(CreatePSOnCharacterAttack, characterGO.transform.position + Vector3.up + new Vector3(2,0,0), Quaternion.identity) as GameObject;
		}
		if(PlayPSOnCharacterAttack != null){
			PlayPSOnCharacterAttack.Play();
		}
		
		SoundController.instance.PlaySound(playSoundOnAttackCharacter, transform.position);
		
	}
	
	protected override void OnCollideGround(GameObject groundGO) {
		PlayHitGroundOrHazardPS(groundGO, transform.position);
		
		transform.parent = groundGO.transform;
		simulate = false;
		gameObject.rigidbody.velocity = new Vector3();
		Destroy(gameObject.rigidbody);
		collider.enabled = false;
		
	}
	
	/// <summary>
	/// Overwrites the value Awake seeded from launchUpVelocity; ProjectileWeapon.Update then lowers
	/// it by gravity each frame.
	/// </summary>
	public void SetLaunchUpVelocity(float vel){
		verticalVelocity = vel;
	}
	
}
