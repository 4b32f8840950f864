/*
 * Makes a lightning strike that follows one target and hits it `shockTimes` times,
 * `attackInterval` seconds apart. `Activate` ignores a null target; otherwise it moves onto the
 * target, turns on simulation, plays the sound and starts the strike loop. `Update` keeps it on
 * the target and destroys it once that target is dead.
 */
using System.Collections;
using UnityEngine;

public class LightningWeapon : Weapon
{
	public GameObject lightningPrefab;

	private GameObject characterToAttack;

	private int characterPosition;

	public int shockTimes = 3;

	public float attackInterval = 0.6f;

	public void Activate(GameObject characterGO, GameObject characterToAttack)
	{
		if (characterToAttack == null)
		{
			return;
		}
		this.characterPosition = RaceController.instance.GetCharacterGOPosition(characterToAttack);
		this.characterToAttack = characterToAttack;
		base.transform.position = this.characterToAttack.transform.position;
		this.simulate = true;
		SoundController.instance.PlaySound(this.playSoundOnActivate, base.transform.position);
		StartCoroutine("ShockDaPlaya");
	}

	protected override void Update()
	{
		base.Update();
		if (this.simulate && this.characterToAttack != null)
		{
			// Follows the target every frame, so child lightning objects move with it.
			base.transform.position = this.characterToAttack.transform.position;
		}
		if (this.characterToAttack != null)
		{
			// Looks up the target's director by its Photon view ID to check whether it has died.
			CharacterDirector targetDirector = RaceController.instance.playerList[this.characterToAttack.GetPhotonView().viewID];
			if (targetDirector != null && targetDirector.characterState.characterLife == CharacterLife.Dead)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}

	private IEnumerator ShockDaPlaya()
	{
		int i = 0;
		while (i < this.shockTimes)
		{
			// Each round spawns a lightning object parented here, waits `attackInterval` counted
			// down with frame time, then plays it and attacks. The defaults give 3 strikes about
			// 0.6 s apart.
			GameObject lightningGO = Object.Instantiate(this.lightningPrefab, base.transform.position, Quaternion.identity) as GameObject;
			lightningGO.transform.parent = base.transform;
			float timer = this.attackInterval;
			while (timer > 0f)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
			lightningGO.GetComponent<Lightning>().PlayLightning();
			if (this.characterToAttack != null)
			{
				AttackCharacter(this.characterToAttack);
			}
			i++;
			// Shakes after every strike, including when the target has gone.
			ShakeCamera(0.3f, 0.3f);
		}
	}
}
