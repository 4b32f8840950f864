/*
 * A lobbed tar projectile that arcs under gravity and grows in from nothing over half a second. It
 * can only collide once it is fully grown. Any collision with a character, the ground or a hazard
 * ends it through DestroyThis, which spawns the optional destroy effect, shakes the camera and
 * removes the object. Falling below y = -200 does the same. Attacking a character first attaches
 * the slow effect and tints the character grey for slowDuration, then lets the base attack run.
 */
using System;
using UnityEngine;

public class TarBombWeapon : Weapon
{
	public GameObject attachToCharacterPSPrefab;

	public GameObject destroyPSPrefab;

	private Vector3 moveSpeed = new Vector3(30f, 18f, 0f);

	private float gravity = -40f;

	private float scaleTime = 0.5f;

	private float scaleTimer = 0.5f;

	protected override void Awake()
	{
		// The collider stays off while the bomb scales up, and Update enables it when scaleTimer
		// runs out.
		this.weaponCollider.enabled = false;
	}

	private void Start()
	{
		SoundController.instance.PlaySound(this.playSoundOnActivate, base.gameObject);
	}

	protected override void Update()
	{
		// moveSpeed.y starts at 18 and drops by 40 per second, so the bomb peaks after about 0.45
		// s.
		this.moveSpeed.y = this.moveSpeed.y + this.gravity * Time.deltaTime;
		base.transform.position += Time.deltaTime * this.moveSpeed;
		if (this.scaleTimer > 0f)
		{
			this.scaleTimer -= Time.deltaTime;
			// Scale is the elapsed fraction of scaleTime. For example, with 0.2 s left it is (0.5
			// - 0.2) / 0.5 = 0.6.
			this.weaponVisualsGO.transform.localScale = ((this.scaleTime - this.scaleTimer) / this.scaleTime) * Vector3.one;
			if (this.scaleTimer <= 0f)
			{
				// Snaps to exactly one because the last step can overshoot below zero.
				this.weaponVisualsGO.transform.localScale = Vector3.one;
				this.weaponCollider.enabled = true;
			}
		}
		if (base.transform.position.y < -200f)
		{
			this.DestroyThis();
		}
	}

	protected override void OnCollideCharacter(GameObject characterGO)
	{
		base.OnCollideCharacter(characterGO);
		this.DestroyThis();
	}

	protected override void AttackCharacter(GameObject characterGO)
	{
		if (this.attachToCharacterPSPrefab != null)
		{
			GameObject slowPS = UnityEngine.Object.Instantiate(this.attachToCharacterPSPrefab, characterGO.transform.position + 2f * Vector3.up + new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			CharacterDirector characterDirector = characterGO.GetComponent<CharacterDirector>();
			characterDirector.AttachPS(slowPS, false);
			characterDirector.characterColor.ChangeColor(new Color(0.48828125f, 0.48828125f, 0.48828125f), this.slowDuration, 1f, true);
		}
		base.AttackCharacter(characterGO);
	}

	protected override void OnCollideGround(GameObject groundGO)
	{
		this.PlayHitGroundOrHazardPS(groundGO, base.transform.position);
		this.DestroyThis();
	}

	protected override void OnCollideHazard(GameObject hazardGO)
	{
		this.PlayHitGroundOrHazardPS(hazardGO, base.transform.position);
		this.DestroyThis();
	}

	private void DestroyThis()
	{
		if (this.destroyPSPrefab != null)
		{
			UnityEngine.Object.Instantiate(this.destroyPSPrefab, base.transform.position, Quaternion.identity);
		}
		this.ShakeCamera(0.15f, 0.1f);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
