/*
 * Drives a drone that flies right at `speed` until it has a target, then homes in on a point
 * `heightAboveTarget` above that target, never passing the target's x, and tilts along its path.
 * Once it is within 0.1 of the target's x, it starts two coroutines: one fires lightning and
 * attacks every `shockWait` seconds, and the other destroys the drone after `shockTime`. A target
 * that dies or crosses the finish line ends the attack with an explosion. With no target given,
 * the drone explodes after 1.5 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class LightningDroneWeapon : Weapon
{
	private GameObject characterToAttack;

	private CharacterDirector characterAttackDirector;

	private bool shouldShock;

	public ParticleSystem lightningPS;

	public ParticleSystem explosionPS;

	public float speed = 40f;

	public float heightAboveTarget = 0.5f;

	/// <summary>
	/// Built once in `Awake`, so changing `heightAboveTarget` later does not move the hover point.
	/// </summary>
	private Vector3 heightAboveTargetVec = default(Vector3);

	public float allowableErrorFromHeight = 0.05f;

	public float shockWait = 0.7f;

	public float shockTime = 3f;

	protected override void Awake()
	{
		base.Awake();
		heightAboveTargetVec = new Vector3(0f, heightAboveTarget, 0f);
	}

	protected override void Update()
	{
		base.Update();
		if (!simulate)
		{
			return;
		}
		if (characterToAttack != null)
		{
			// Finds the target's director by its Photon view ID in the race's player list.
			CharacterDirector targetDirector = RaceController.instance.playerList[characterToAttack.GetPhotonView().viewID];
			if (targetDirector != null && (targetDirector.characterState.characterLife == CharacterLife.Dead || targetDirector.characterState.hasCrossedFinishLine))
			{
				DestroyNow();
			}
			Vector3 nextPosition = Vector3.MoveTowards(base.transform.position, characterToAttack.transform.position + heightAboveTargetVec, speed * Time.deltaTime);
			// Caps x so the drone never overshoots horizontally: at x 9.8 with the target at 10
			// and a step of 1, next x becomes 10.
			if (nextPosition.x > characterToAttack.transform.position.x)
			{
				nextPosition.x = characterToAttack.transform.position.x;
			}
			// `stepBack` points from the next position back to the current one, so `-stepBack` is
			// the heading.
			Vector3 stepBack = base.transform.position - nextPosition;
			if (stepBack != Vector3.zero)
			{
				// `Vector3.Angle` is unsigned, so the sign comes from vertical direction: moving
				// straight down gives a stepBack.y above 0, an angle of 90 and a z rotation of
				// -90.
				if (stepBack.y > 0f)
				{
					base.transform.localEulerAngles = new Vector3(0f, 0f, 0f - Vector3.Angle(Vector3.right, -stepBack));
				}
				else
				{
					base.transform.localEulerAngles = new Vector3(0f, 0f, Vector3.Angle(Vector3.right, -stepBack));
				}
			}
			base.transform.position = nextPosition;
			// `shouldShock` makes sure the coroutines start once. They are started by name so
			// `DestroyNow` can stop `ShockPeriodically` by name.
			if (!shouldShock && base.transform.position.x >= characterToAttack.transform.position.x - 0.1)
			{
				shouldShock = true;
				StartCoroutine("DestroyAfterShocks");
				StartCoroutine("ShockPeriodically");
			}
		}
		else
		{
			// Without a target the drone just flies straight along +x.
			Vector3 position = base.transform.position + speed * Time.deltaTime * Vector3.right;
			base.transform.position = position;
		}
	}

	public void Activate(GameObject characterGO, GameObject characterToAttack)
	{
		// A null target schedules a delayed self-destruct. The base `Activate` runs in both cases.
		if (characterToAttack == null)
		{
			StartCoroutine(DestroySoon());
		}
		else
		{
			this.characterToAttack = characterToAttack;
		}
		Activate(characterGO);
	}

	/// <summary>
	/// Empty, so touching a character does nothing and damage comes only from the shocks.
	/// </summary>
	protected override void OnCollideCharacter(GameObject characterGO)
	{
	}

	private IEnumerator DestroyAfterShocks()
	{
		yield return new WaitForSeconds(shockTime);
		DestroyNow();
	}

	private IEnumerator DestroySoon()
	{
		yield return new WaitForSeconds(1.5f);
		if (explosionPS != null)
		{
			UnityEngine.Object.Instantiate(explosionPS, base.transform.position, Quaternion.identity);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void DestroyNow()
	{
		StopCoroutine("ShockPeriodically");
		if (explosionPS != null)
		{
			UnityEngine.Object.Instantiate(explosionPS, base.transform.position, Quaternion.identity);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private IEnumerator ShockPeriodically()
	{
		while (true)
		{
			// Waits before each shock, so with 0.7 and 3 seconds the shocks land at about 0.7,
			// 1.4, 2.1 and 2.8 before the 3-second destroy.
			yield return new WaitForSeconds(shockWait);
			lightningPS.Play();
			AttackCharacter(characterToAttack);
			// Shakes the camera only on the client whose own character is being shocked.
			if (characterToAttack != null && characterToAttack.GetComponent<CharacterDirector>() == RaceController.instance.localPlayerDirector)
			{
				MainCameraScript.instance.shakeCamera(0.3f, 0.3f);
			}
		}
	}
}
