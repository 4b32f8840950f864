using UnityEngine;
using System.Collections.Generic;

public class MountYellowBird : Mount {
	public GameObject YellowBirdBombPrefab;
	public Transform BombPosition;
	public ParticleSystem BombCreationPS;

	public int bombsToCreate;
	protected int bombsCreated;

	public AudioClip createWeaponSound;

	protected float timeBetweenBombs = 0.3f;

	public override void Activate(double timeStamp) {
		// NOTE: redone because of bomb debounce variable clearing! 
		bombsCreated = 0;

		// Make grass and stuff react to us
		CooldownTimestamp = new Dictionary<Collider, float>();
		
		SoundController.instance.PlaySound(activationSound, gameObject);
		// change animation
		mountSprite.PlayAnimation(MountAnimations.Run, true);
		
		// if stop has earlier, cancel
		CancelInvoke();
		Invoke ("TimedDismount", mountTotalDuration);

		// determine bomb creation starting time
		float firstTime = 0.5f - (float)(PhotonNetwork.time - timeStamp);
		
		// create bombs
		for(int i = 0; i < bombsToCreate; ++i) {
			// Example: with firstTime 0.5 and 3 bombs, spawns at 0.5, 0.8 and 1.1 s.
			float localTime = firstTime + timeBetweenBombs*i;
			if(localTime < 0) {
				localTime = 0;
			}
			Invoke ("CreateBomb", localTime);
		}
		
		// boost
		ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration);
	}

	/// <summary>
	/// Creates the bomb.
	/// </summary>
	protected void CreateBomb() {
		bombsCreated++;
		GameObject bombGO = Instantiate(YellowBirdBombPrefab, BombPosition.position, Quaternion.identity) as GameObject;
		bombGO.GetComponent<MountYellowBirdBomb>().Initialize(this, bombsCreated);
		BombCreationPS.Play();
		SoundController.instance.PlaySound(createWeaponSound, gameObject);
	}

	/// <summary>
	/// Pass collision m"smack" from bomb triggers to here
	/// </summary>
	public void BombAttackCharacter(Collider collider) {
		OnTriggerEnter(collider);
	}
}
