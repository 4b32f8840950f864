/*
 * A thrown bomb that flies along velocity under gravity until it lands, then sticks to the surface
 * below it while its fuse counts down. Update shows the countdown by moving the fuse down and
 * fading in a red sprite. When blowUpTimer reaches zero, the bomb attacks every collider tagged
 * Character within attackRadius and destroys itself. Direct collisions with characters, hazards
 * and other objects do nothing, and only ground contact is handled. blowUpTimer starts at zero, so
 * Activate has to reset it or the bomb goes off on its first simulated update.
 */
using System;
using UnityEngine;

public class TimeBombWeapon : Weapon
{
	public GameObject explosionPrefab;

	public tk2dSprite bombRedSprite;

	public GameObject fuse;

	public float blowUpTime = 3f;

	private float blowUpTimer;

	public float attackRadius = 8f;

	public Vector3 velocity;

	private Vector3 minePosition;

	protected float gravity = -100f;

	/// <summary>
	/// 2048 is 1 &lt;&lt; 11, so the landing raycast only hits layer 11.
	/// </summary>
	protected int layerMask = 2048;

	private bool onGround;

	private float fallSpeed = 25f;

	public override void Activate(GameObject characterGO)
	{
		base.Activate(characterGO);
		this.blowUpTimer = this.blowUpTime;
	}

	protected override void Update()
	{
		if (!this.simulate)
		{
			return;
		}
		if (!this.onGround)
		{
			base.transform.position += this.velocity * Time.deltaTime;
			this.velocity.y = this.velocity.y + this.gravity * Time.deltaTime;
		}
		this.blowUpTimer -= Time.deltaTime;
		// fuseBurnt runs from 0 to 1. For example, 1 s into a 3 s fuse it is 1/3, so the fuse sits
		// at y ≈ 0.85 and the red alpha is 1/9.
		float fuseBurnt = (this.blowUpTime - this.blowUpTimer) / this.blowUpTime;
		this.fuse.transform.localPosition = new Vector3(0.15f, 1f - fuseBurnt + 0.18f, 0.3f);
		this.bombRedSprite.color = new Color(1f, 1f, 1f, fuseBurnt * fuseBurnt);
		if (this.blowUpTimer <= 0f)
		{
			this.DoAOEAttack();
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected void DoAOEAttack()
	{
		if (this.explosionPrefab != null)
		{
			UnityEngine.Object.Instantiate(this.explosionPrefab, base.transform.position, Quaternion.identity);
		}
		Collider[] collidersInRadius = Physics.OverlapSphere(base.transform.position, this.attackRadius);
		foreach (Collider collider in collidersInRadius)
		{
			if (collider.gameObject.tag == "Character")
			{
				base.AttackCharacter(collider.gameObject);
			}
		}
		this.ShakeCamera(1f, 1f);
	}

	protected override void OnCollideCharacter(GameObject characterGO)
	{
	}

	protected override void OnCollideOther(GameObject otherGO)
	{
	}

	protected override void OnCollideHazard(GameObject hazardGO)
	{
	}

	protected override void OnCollideGround(GameObject groundGO)
	{
		this.AttachToObject(groundGO);
		this.onGround = true;
	}

	private void AttachToObject(GameObject go)
	{
		// The rigidbody is stopped and removed so physics no longer moves the bomb, and onGround
		// stops Update's own motion.
		base.gameObject.rigidbody.velocity = default(Vector3);
		UnityEngine.Object.Destroy(base.gameObject.rigidbody);
		// The ray starts 2 units above the bomb and reaches 10 units down, so it still finds the
		// surface if the bomb has sunk into it. If it misses, the bomb stays where it hit with no
		// further falling.
		Ray ray = new Ray(base.transform.position + Vector3.up * 2f, Vector3.down);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit, 10f, this.layerMask))
		{
			// The bomb sits 0.1 below the hit point, takes the surface's rotation and is parented
			// to it, so it rides along if the surface moves.
			base.transform.position = raycastHit.point + new Vector3(0f, -0.1f, 0f);
			base.transform.rotation = raycastHit.collider.transform.rotation;
			base.transform.parent = raycastHit.transform;
			if (raycastHit.collider.tag == "StageGroundEdge")
			{
				// On a StageGroundEdge the bomb is instead set at the collider's half-height above
				// the local origin, keeping its own local z.
				base.transform.localPosition = Vector3.up * raycastHit.collider.bounds.extents.y + Vector3.forward * base.transform.localPosition.z;
			}
		}
	}
}
