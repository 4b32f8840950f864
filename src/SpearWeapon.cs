/*
 * Flies a spear straight right for a fixed time, then lets it drop under gravity while tilting its
 * visuals to follow the path. On hitting a character it subscribes to that character's
 * ragdoll-created event. If a ragdoll follows, a sprite copy is parented to the ragdoll body and
 * this spear is destroyed. On ground it stops and parents itself to the ground, and hazards are
 * ignored. AttackCharacter applies the hit only on the client that owns the character's view.
 * After a hit it hands this spear to the creating SpearManager's DisableSpear.
 */
using System;
using UnityEngine;

public class SpearWeapon : Weapon
{
	public GameObject prefabSpearSprite;

	public float horizontalTravelTime = 0.7f;

	public float travelTimer;

	public float horizontalSpeed = 55f;

	public float downSpeed;

	public float gravity = 20f;

	/// <summary>
	/// Only one character is subscribed to at a time, because OnCollideCharacter removes the
	/// previous subscription before adding the new one.
	/// </summary>
	private CharacterDirector lastHit;

	protected bool hasStabbed;

	private bool canAttack = true;

	public override void Activate(GameObject characterGO)
	{
		base.Activate(characterGO);
		// Restarts the straight-flight phase, and Update moves horizontally until this reaches
		// zero.
		this.travelTimer = this.horizontalTravelTime;
	}

	protected override void Update()
	{
		if (!this.simulate)
		{
			return;
		}
		this.travelTimer -= Time.deltaTime;
		if (this.travelTimer > 0f)
		{
			base.transform.position += Time.deltaTime * this.horizontalSpeed * Vector3.right;
		}
		else
		{
			// downSpeed keeps growing each frame. For example, with gravity 20 it is 10 after 0.5
			// s of falling, giving a velocity of (55, -10).
			this.downSpeed += Time.deltaTime * this.gravity;
			Vector3 velocity = this.horizontalSpeed * Vector3.right + this.downSpeed * Vector3.down;
			base.transform.position += Time.deltaTime * velocity;
			Quaternion quaternion = Quaternion.LookRotation(velocity, new Vector3(0f, 0f, -1f));
			// Zeroing x and y keeps only the z-axis part of the rotation, so the visuals tilt
			// within the 2D plane and then get a further 90-degree turn about forward.
			quaternion.x = 0f;
			quaternion.y = 0f;
			this.weaponVisualsGO.transform.rotation = quaternion * Quaternion.AngleAxis(90f, Vector3.forward);
		}
	}

	protected override void OnCollideCharacter(GameObject characterGO)
	{
		if (this.lastHit != null)
		{
			this.lastHit.characterRagdollCreatedDelegate -= this.StickRagdollToMe;
		}
		this.lastHit = characterGO.GetComponent<CharacterDirector>();
		this.lastHit.characterRagdollCreatedDelegate += this.StickRagdollToMe;
		base.OnCollideCharacter(characterGO);
	}

	protected override void AttackCharacter(GameObject characterGO)
	{
		// The owner's own view is skipped unless collideOwner allows self-hits, and other clients
		// return here without attacking.
		if (!this.collideOwner && characterGO.gameObject.GetPhotonView().viewID == this.ownerViewID)
		{
			return;
		}
		if (!characterGO.GetPhotonView().isMine)
		{
			return;
		}
		// The hit effect plays before the player-list check, so it shows even for characters
		// missing from RaceController's list.
		this.PlayAttackCharacterPS(characterGO, base.transform.position);
		if (!RaceController.instance.playerList.ContainsKey(characterGO.GetPhotonView().viewID))
		{
			return;
		}
		CharacterDirector characterDirector = RaceController.instance.playerList[characterGO.GetPhotonView().viewID];
		if (characterDirector != null && this.canAttack)
		{
			characterDirector.characterState.AttackCharacter(this, 1f);
			if (this.creatingWeaponManager != null)
			{
				SpearManager spearManager = this.creatingWeaponManager.GetComponent<SpearManager>();
				if (spearManager != null)
				{
					spearManager.DisableSpear(this);
				}
			}
		}
	}

	private void StickRagdollToMe(CharacterDirector cd, CharacterRagdoll ragdoll)
	{
		// hasStabbed makes the stick happen once, even if several ragdoll events arrive before
		// Destroy takes effect.
		if (this.hasStabbed)
		{
			return;
		}
		this.hasStabbed = true;
		if (this.lastHit != null)
		{
			this.lastHit.characterRagdollCreatedDelegate -= this.StickRagdollToMe;
		}
		this.weaponCollider.enabled = false;
		this.simulate = false;
		// The spear is moved far off to (1000, 1000) and its rigidbody removed, which takes it out
		// of play until Destroy removes it at the end of the frame.
		base.transform.position = new Vector3(1000f, 1000f, base.transform.position.z);
		UnityEngine.Object.Destroy(base.rigidbody);
		GameObject gameObject = UnityEngine.Object.Instantiate(this.prefabSpearSprite) as GameObject;
		if (gameObject != null)
		{
			ragdoll.ParentGOToRagdollBody(gameObject);
			// The offset is local to the ragdoll body the sprite was just parented to.
			gameObject.transform.localPosition = new Vector3(0.22f, -0.97f, 4.6f);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected void StickInGround(GameObject groundGO)
	{
		this.weaponCollider.enabled = false;
		this.simulate = false;
		// Advances one more frame along the current velocity before parenting, pushing the spear
		// slightly further into the ground.
		Vector3 velocity = this.horizontalSpeed * Vector3.right + this.downSpeed * Vector3.down;
		base.transform.position += Time.deltaTime * velocity;
		base.transform.parent = groundGO.transform;
	}

	protected override void OnCollideGround(GameObject groundGO)
	{
		this.PlayHitGroundOrHazardPS(groundGO, base.transform.position);
		this.StickInGround(groundGO);
	}

	protected override void OnCollideHazard(GameObject hazardGO)
	{
	}

	public void Disable()
	{
		// Zeroing the timer sends the next Update straight into the falling branch, and canAttack
		// blocks any later AttackCharacter from applying damage.
		this.travelTimer = 0f;
		this.canAttack = false;
	}
}
