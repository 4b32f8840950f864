/*
 * A close-combat effect that spawns at the character plus spawnOffset. It parents both itself and
 * its visuals to the character so it follows them. While simulate is on, Update pulses the
 * visuals' scale on a sine wave on top of the base update. Character hits spawn and play effects,
 * shake the camera gently for the local player and hard otherwise, and play the hit sound. Because
 * the visuals hang off the character and not this object, OnDestroy gives them a
 * TigerMagicDestroyScript unless Weapon.isExiting is set.
 */
using System;
using UnityEngine;

public class TigerMagic : CloseCombatWeaponScript
{
	private float sinTimer;

	public override void Activate(GameObject characterGO)
	{
		base.transform.position = characterGO.transform.position + this.spawnOffset;
		if (this.weaponVisualsGO != null)
		{
			this.weaponVisualsGO.SetActive(true);
			this.SetWeaponZOnActivate(this.weaponVisualsGO, characterGO);
			this.weaponVisualsGO.transform.parent = characterGO.transform;
		}
		this.weaponCollider.enabled = true;
		this.simulate = true;
		base.transform.parent = characterGO.transform;
		SoundController.instance.PlaySound(this.playSoundOnActivate, base.gameObject);
	}

	protected override void Update()
	{
		base.Update();
		if (!this.simulate)
		{
			return;
		}
		this.sinTimer += Time.deltaTime;
		// Uniform scale swings between 0.85 and 1.15 with a period of about 2.1 s. The x axis also
		// gets a cosine term of ±0.05 out of phase, so the shape squashes as it pulses.
		Vector3 localScale = (1f + Mathf.Sin(this.sinTimer * 3f) * 0.15f) * Vector3.one;
		localScale.x += Mathf.Cos(this.sinTimer * 3f) * 0.05f;
		this.weaponVisualsGO.transform.localScale = localScale;
	}

	protected override void PlayAttackCharacterPS(GameObject characterGO, Vector3 position)
	{
		if (this.CreatePSOnCharacterAttack != null)
		{
			// The effect spawns at a fixed offset from the hit position and is not parented.
			UnityEngine.Object.Instantiate(this.CreatePSOnCharacterAttack, position + new Vector3(4f, 1.5f, -2f), Quaternion.identity);
		}
		if (this.PlayPSOnCharacterAttack != null)
		{
			this.PlayPSOnCharacterAttack.Play();
		}
		if (characterGO != null && characterGO.GetComponent<CharacterDirector>() == RaceController.instance.localPlayerDirector)
		{
			this.ShakeCamera(0.3f, 0.5f);
		}
		else
		{
			this.ShakeCamera(1f, 1f);
		}
		SoundController.instance.PlaySound(this.playSoundOnAttackCharacter, base.transform.position);
	}

	protected override void OnDestroy()
	{
		if (!Weapon.isExiting)
		{
			this.weaponVisualsGO.AddComponent<TigerMagicDestroyScript>();
		}
		// The reference is dropped before the base cleanup runs.
		this.weaponVisualsGO = null;
		base.OnDestroy();
	}
}
