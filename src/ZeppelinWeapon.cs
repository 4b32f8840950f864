/*
 * Sends a zeppelin rightward from the character's position, dropping a tar bomb every 0.2 s for
 * ten drops, then rising away as it fades out. Activate places it and starts the hover sound after
 * a random delay of up to 0.1 s. It also starts DoAttackAnimation, which drives all movement frame
 * by frame and destroys the object at the end. Each bomb is initialized with this weapon's
 * manager, owner view ID and level.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZeppelinWeapon : Weapon
{
	public GameObject tarBombPrefab;

	public GameObject createPSPrefab;

	private int bombsToCreate = 10;

	private float horizontalSpeed = 28f;

	private float timeBetweenCration = 0.2f;

	public override void Activate(GameObject characterGO)
	{
		base.transform.position = characterGO.transform.position + this.spawnOffset;
		this.weaponVisualsGO.SetActive(true);
		this.SetWeaponZOnActivate(this.weaponVisualsGO, characterGO);
		base.StartCoroutine(this.WaitAndPlayHover(UnityEngine.Random.Range(0f, 0.1f)));
		base.StartCoroutine(this.DoAttackAnimation());
		SoundController.instance.PlaySound(this.playSoundOnActivate, base.transform.position);
	}

	protected IEnumerator WaitAndPlayHover(float time)
	{
		yield return new WaitForSeconds(time);
		SoundController.instance.PlaySound(SoundEnum.ZeppelinHover, base.gameObject);
		yield break;
	}

	protected IEnumerator DoAttackAnimation()
	{
		float timer = this.timeBetweenCration;
		int i = 0;
		// Ten drops at 0.2 s each take about 2 s and cover about 56 units at 28 per second before
		// the exit starts.
		while (i < this.bombsToCreate)
		{
			while (timer > 0f)
			{
				timer -= Time.deltaTime;
				base.transform.position += Time.deltaTime * this.horizontalSpeed * Vector3.right;
				yield return null;
			}
			if (this.tarBombPrefab != null)
			{
				// Bombs are placed at z = 0 whatever the zeppelin's depth.
				GameObject tarBomb = UnityEngine.Object.Instantiate(this.tarBombPrefab, new Vector3(base.transform.position.x, base.transform.position.y, 0f), Quaternion.identity) as GameObject;
				tarBomb.GetComponent<TarBombWeapon>().Initialize(this.creatingWeaponManager, this.ownerViewID, this.weaponLevel);
			}
			if (this.createPSPrefab != null)
			{
				GameObject psGO = UnityEngine.Object.Instantiate(this.createPSPrefab, new Vector3(base.transform.position.x - 0.7f, base.transform.position.y, 0.1f), Quaternion.identity) as GameObject;
				// The creation effect is parented so it travels with the zeppelin.
				psGO.transform.parent = base.transform;
			}
			timer = this.timeBetweenCration;
			i++;
		}
		float goAwayTime = 1f;
		float goAwayTimer = goAwayTime;
		while (goAwayTimer > 0f)
		{
			goAwayTimer -= Time.deltaTime;
			// The exit climbs at 0.14 of the horizontal speed, about 3.9 units over the one-second
			// fade, while alpha falls linearly from 1 to 0.
			base.transform.position += Time.deltaTime * this.horizontalSpeed * new Vector3(1f, 0.14f, 0f);
			this.weaponVisualsGO.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, goAwayTimer / goAwayTime);
			yield return null;
		}
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}
}
