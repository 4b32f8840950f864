using UnityEngine;

// Small script that is attached to the flame wings.
public class FlameThrowerWeapon : CloseCombatWeaponScript {
	public ParticleSystem flamePS;

	public GameObject attackCharacterPSPRefab;
	public GameObject attachFirePSPrefab;
	
	public GameObject firePSDark;
	public GameObject firePSLight;
	
	/// <summary>
	/// One delay shared by the colour change, the delayed hit and the action block.
	/// </summary>
	public float killAfterSeconds = 1.0f;
	
	protected Color burnedColor = new Color(0.3f, 0.3f, 0.3f);


	protected override void Awake() {
		// Call base (CloseCombatWeaponScript) function as well.
		base.Awake();
	}

	protected override void AttackCharacter(GameObject characterGO) {
		// Play the particle system where the character is
		Instantiate(attackCharacterPSPRefab, characterGO.transform.position, Quaternion.identity);
		// Make the character turn black
		CharacterDirector charDir = characterGO.GetComponent<CharacterDirector>();
		charDir.characterColor.ChangeColor(burnedColor, killAfterSeconds, 1.0f, true);
		
		// Put the attached fire (instantiated as a child) as a child of the character
		GameObject attachFirePS = Instantiate(attachFirePSPrefab, charDir.transform.position, Quaternion.identity) as GameObject;
		// Parenting makes the fire follow the character. It lasts two seconds past the delay, for
		// example 1 + 2 = 3 seconds with the default.
		attachFirePS.transform.parent = charDir.transform;
		// Kill the attached fire with a delay
		attachFirePS.AddComponent<AutoDestroyObject>().destroyTime = killAfterSeconds + 2;
		// Add to all game objects that need to be removed.
		charDir.DestroyOnDeathList.Add(attachFirePS);

		// If the character is mine, apply the slow and the delayed damage
		if(characterGO.GetPhotonView().isMine) {
			// Only the owning client applies the slow, the delayed damage and the action block;
			// other clients only show the flames and the darkening.
			charDir.characterState.AddSpeedModifierRPC(ModifierType.Debuff, slowAmount, slowAmount, slowDuration);

			DelayAttackScript delayAttackScript = charDir.gameObject.AddComponent<DelayAttackScript>();
			delayAttackScript.AttackWithWeapon(this, killAfterSeconds);
			// Destroy on dying
			charDir.DestroyOnDeathList.Add(delayAttackScript);
			
			// Disable everything after the delay, except for move
			charDir.DisableActions(killAfterSeconds, false, false, true);
		}
	}

	// If the object has been destroyed somehow
	protected override void OnDestroy() {
		// Stop all particles
		flamePS.Stop();
		// Call the base function as well
		base.OnDestroy();
	}
}
