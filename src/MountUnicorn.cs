using UnityEngine;

public class MountUnicorn : Mount {
	public ParticleSystem heartPS;
	public ParticleSystem attackPS;
	public ParticleSystem hornPS;

	private ParticleSystem spawnedHeartPS;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Start the attack.
	/// </summary>
	protected override void StartAttack() {
		base.StartAttack();
		
		// start action...
		ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, 0.6f, 100.0f, 0.07f);

		if(heartPS != null) {
			spawnedHeartPS = Instantiate(heartPS, transform.position, Quaternion.identity) as ParticleSystem;
			if(spawnedHeartPS != null) {
				spawnedHeartPS.transform.parent = transform;
			}
		}
		
		// activate power horn thingy
		if(hornPS != null) {
			hornPS.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Stop the attack.
	/// </summary>
	protected override void StopAttack() {
		base.StopAttack();
		
		// particle system, finish effect
		if(spawnedHeartPS != null) {
			// The heart effect is detached and stops emitting so its particles can finish after
			// the mount leaves, then it is removed after 5 s.
			spawnedHeartPS.gameObject.transform.parent = null;
			spawnedHeartPS.enableEmission = false;
			AutoDestroyObject ado = spawnedHeartPS.gameObject.AddComponent<AutoDestroyObject>();
			ado.destroyTime = 5.0f;
		}
		
		// deactivate power horn thingy
		if(hornPS != null) {
			hornPS.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// When someone enters our attack radius.
	/// </summary>
	protected override void AttackCharacter(CharacterDirector player) {
		base.AttackCharacter(player);

		if(attackPS != null) {
			Instantiate(attackPS, player.gameObject.transform.position, Quaternion.identity);
		}
	}
}
