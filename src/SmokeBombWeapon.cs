/*
 * Spawns a smoke cloud that fades in until a shared network activation time, then stays as an
 * active hazard before dissolving. Activate starts the fade-in coroutine and a sound chain. The
 * chain plays the activation clip and then up to three loop clips back to back. When the fade
 * finishes it turns on the collider and simulate, which lets Update run the five-second timer.
 * When that timer runs out, Update fades the visuals and starts the ramp-down, which destroys the
 * object once the last particle has gone.
 */
using System;
using System.Collections;
using UnityEngine;

public class SmokeBombWeapon : Weapon
{
	public ParticleSystem smokeScreen;

	private float smokeScreenTimer = 5f;

	protected override void Awake()
	{
		base.Awake();
	}

	public void Activate(GameObject characterGO, double activationTime)
	{
		base.StartCoroutine(this.ActivationAnimation(activationTime));
		AudioSource waitingForAudio = SoundController.instance.PlaySound(this.playSoundOnActivate, base.transform.position);
		base.StartCoroutine(this.WaitsAndLoopsSound(0, waitingForAudio));
	}

	private IEnumerator WaitsAndLoopsSound(int loopCount, AudioSource waitingForAudio)
	{
		// A null source counts as finished, so the chain moves on even if no clip was returned.
		while (waitingForAudio != null && waitingForAudio.isPlaying)
		{
			yield return null;
		}
		loopCount++;
		// loopCount is 1 after the activation clip, so the loop clip plays at counts 1, 2 and 3,
		// three loops in all, and stops at 4.
		if (loopCount < 4)
		{
			AudioSource source = SoundController.instance.PlaySound(SoundEnum.SmokeScreenLoop, base.gameObject);
			base.StartCoroutine(this.WaitsAndLoopsSound(loopCount, source));
		}
		yield break;
	}

	protected IEnumerator ActivationAnimation(double activationTime)
	{
		this.weaponVisualsGO.SetActive(true);
		double timeToActivate = activationTime - PhotonNetwork.time;
		this.smokeScreen.startColor = new Color(1f, 1f, 1f, 0f);
		this.smokeScreen.Play();
		while (PhotonNetwork.time < activationTime)
		{
			yield return null;
			// The fraction of the wait that has passed becomes the alpha. For example, with 2 s to
			// go at the start and 0.5 s left now, (2 - 0.5) / 2 = 0.75.
			double percentDone = (timeToActivate - (activationTime - PhotonNetwork.time)) / timeToActivate;
			this.smokeScreen.startColor = new Color(1f, 1f, 1f, (float)percentDone);
		}
		this.weaponCollider.enabled = true;
		this.simulate = true;
		this.smokeScreen.startColor = new Color(1f, 1f, 1f, 1f);
		yield break;
	}

	protected override void Update()
	{
		if (!this.simulate)
		{
			return;
		}
		this.smokeScreenTimer -= Time.deltaTime;
		if (this.smokeScreenTimer <= 0f)
		{
			this.simulate = false;
			GHTool.FadeTo(this.weaponVisualsGO, 0f, 0.5f);
			base.StartCoroutine(this.RampDownSmokeScreen());
		}
	}

	protected IEnumerator RampDownSmokeScreen()
	{
		this.smokeScreen.Stop();
		while (this.smokeScreen.particleCount > 0)
		{
			yield return null;
		}
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}
}
