/*
 * A thrown goo projectile that turns into a flat pad when it touches ground or a stage edge. When
 * it lands, it stops simulating, drops its rigidbody, snaps down onto the surface below and widens
 * its box collider. A character entering the trigger gets a sound and an entry particle effect. A
 * character leaving it from more than 0.5 units above spawns an exit effect at pad height.
 */
using UnityEngine;

public class GooWeapon : Weapon {

	public GameObject SlowPSEnter;
	public GameObject SlowPS;
	public GameObject SlowPSExit;

	/// <summary>
	/// Box collider size used once the goo lies on the ground, replacing the projectile's collider
	/// shape.
	/// </summary>
	private Vector3 groundCollider = new Vector3(2.6f, 0.8f, 1f);
	/// <summary>
	/// Raycast mask for the surface the goo snaps onto in AttachToObject.
	/// </summary>
	protected int layerMask = 2048;
	
	protected override void OnCollideGround(GameObject groundGO) {
		AttachToObject(groundGO);
		PlayHitGroundOrHazardPS(groundGO, transform.position);
	}

	protected override void OnTriggerEnter (Collider collider)
	{
		if (collider.tag == "StageGroundEdge") {
			AttachToObject(collider.gameObject);
		}
		if (collider.tag == "Character") {
			SoundController.instance.PlaySound(new SoundEnum[] { SoundEnum.SlowPadOil1, SoundEnum.SlowPadOil2 }, gameObject);
			var cd = collider.GetComponent<CharacterDirector>();
			var enterPS = Instantiate(SlowPSEnter, cd.transform.position, Quaternion.identity) as GameObject;
		}
		base.OnTriggerEnter (collider);
	}

	protected virtual void OnTriggerExit(Collider collider) {
		if (collider.tag == "Character") {
			var cd = collider.GetComponent<CharacterDirector>();
			var yDifference = cd.transform.position.y - transform.position.y;
			// Only characters leaving from above get the effect; e.g. a character at y 3.2 over a
			// pad at y 2.5 gives 0.7, so the exit effect spawns at y 2.5 under them.
			if (yDifference > 0.5f) {
				Vector3 exitPosition = cd.transform.position;
				exitPosition.y = transform.position.y;
				var exitPS = Instantiate(SlowPSExit, exitPosition, Quaternion.identity) as GameObject;
			}
		}
	}

	private void AttachToObject(GameObject go) {
		var boxColl = (BoxCollider)collider;
		boxColl.size = groundCollider;

		if (weaponVisualsGO != null) {
			var sprite = weaponVisualsGO.GetComponent<tk2dSprite>();
			sprite.SetSprite("GooOnGround");
		}

		// Zeroing velocity and removing the rigidbody keeps physics from moving the pad after it
		// lands.
		simulate = false;
		gameObject.rigidbody.velocity = Vector3.zero;
		Destroy(gameObject.rigidbody);
		// Casts down from 2 units above for up to 10 units, so a surface is found even if the goo
		// has sunk slightly below it.
		Ray ray = new Ray(transform.position + Vector3.up * 2f, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 10f, layerMask)) {
			transform.position = hit.point;
			transform.rotation = hit.collider.transform.rotation;
			// Parenting to the hit surface makes the pad follow it if that surface moves.
			transform.parent = hit.transform;
			if (hit.collider.tag == "StageGroundEdge") {
				// On a stage edge the pad sits at the collider's vertical extent in local space,
				// keeping its existing local z.
				transform.localPosition = (Vector3.up * hit.collider.bounds.extents.y) + (Vector3.forward * transform.localPosition.z);
			}
		}
	}
}
