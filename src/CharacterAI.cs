using UnityEngine;

/// <summary>
/// Drives a bot (on the NetworkCharacterAI prefab): while the race runs, a bot this client owns uses the weapon it holds
/// a short while after it got it, and gets on its mount once its stars reach the mount's cost. CharacterDirector's own
/// rules (a blocked weapon or mount, a downed runner) still decide whether it does.
/// </summary>
public class CharacterAI : MonoBehaviour
{
	private float timeToUseWeapon = 1f;
	private float timerToUseWeapon = 0;

	private CharacterDirector characterDirector;

	void Start()
	{
		characterDirector = GetComponent<CharacterDirector>();
	}

	void Update()
	{
		if (!characterDirector.IsMyBot() || RaceController.instance.currentRaceState != RaceState.Racing)
			return;

		if (characterDirector.heldWeapon == WeaponID.None)
		{
			timerToUseWeapon = 0;
		}
		else
		{
			timerToUseWeapon += Time.deltaTime;
			if (timerToUseWeapon > timeToUseWeapon)
				characterDirector.UseHeldWeapon();
		}

		if (characterDirector.currentStars >= characterDirector.starsToUseMount)
			characterDirector.UseMount();
	}
}
