/*
 * A projectile that flies right until it is within homingDistance of its target along x, then
 * moves straight toward the target each frame. With no target, or once RaceController reports the
 * target dead, it waits 1.5 seconds, spawns explosionPS and destroys itself. Subclasses extend
 * Update and Activate and reuse characterToAttack and explosionPS.
 */
using UnityEngine;
using System.Collections;

public class HomingWeapon : Weapon {
	public float speed = 45f;
	public float homingDistance = 1f;
	protected GameObject characterToAttack;
	protected bool shouldHome = false;
	
	public ParticleSystem explosionPS;

	protected override void Update ()
	{
		base.Update ();

		if (!simulate)
			return;

		if (!shouldHome) {
			Vector3 pos = transform.position + speed * Time.deltaTime * Vector3.right;
			transform.position = pos;
			
			if (characterToAttack != null) {
				// Distance is measured only along x; once shouldHome is set it is never cleared.
				if (characterToAttack.transform.position.x - pos.x <= homingDistance) {
					shouldHome = true;
				}
			}
		}
		else {
			if (characterToAttack != null) {
				// MoveTowards never overshoots, so the projectile settles on the target's
				// position.
				var pos = Vector3.MoveTowards(transform.position, characterToAttack.transform.position, speed * Time.deltaTime);
				transform.position = pos;
			}
		}

		if (characterToAttack != null) {
			// Looks up the target's CharacterDirector by its Photon view ID.
			var cd = RaceController.instance.playerList[characterToAttack.GetPhotonView().viewID];
			if (cd != null && cd.characterState.characterLife == CharacterLife.Dead) {
				// Clearing the target stops homing and keeps this check from starting the
				// coroutine again on later frames.
				characterToAttack = null;
				StartCoroutine("DestroySoon");
			}
		}
	}
	
	public virtual void Activate(GameObject characterGO, GameObject characterToAttack) {
		if (characterToAttack == null) {
			StartCoroutine(DestroySoon());
		}
		else {
			this.characterToAttack = characterToAttack;
		}
		Activate(characterGO);
		// Visuals start hidden; subclasses may turn them back on.
		if (weaponVisualsGO != null) {
			weaponVisualsGO.SetActive(false);
		}
		SoundController.instance.PlaySound(playSoundOnActivate, transform.position);
	}
	
	IEnumerator DestroySoon() {
		yield return new WaitForSeconds(1.5f);
		if (explosionPS != null) {
			Instantiate(explosionPS, transform.position, Quaternion.identity);
		}
		Destroy(gameObject);
	}
}
