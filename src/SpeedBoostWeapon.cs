/*
 * A close-combat weapon that snaps to the character and parents itself to it when activated. On a
 * hit it plays particle effects and reports a star reward for the owner, at most once per
 * rewardStarTime window.
 */
using UnityEngine;
using System.Collections;

public class SpeedBoostWeapon : CloseCombatWeaponScript {

	private float 	rewardStarTime 	= 1;
	private bool 	canReward   	= true;
	
	public override void Activate(GameObject characterGO) {
		this.transform.position = characterGO.transform.position + spawnOffset;
		
		if(weaponVisualsGO != null){
			weaponVisualsGO.SetActive(true);
			SetWeaponZOnActivate(weaponVisualsGO, characterGO);
		}
		
		weaponCollider.enabled = true;
		simulate = true;

		transform.parent = characterGO.transform; // We have to do this for "judges scooper" method. Other way are too complicated

		SoundController.instance.PlaySound(playSoundOnActivate, transform.position);
	}
	
	protected override void AttackCharacter(GameObject characterGO){
		PlayAttackCharacterPS(characterGO, this.transform.position);

		foreach(ParticleSystem ps in playPSOnAttack)
			ps.Play();

		// The first hit reports a reward and closes the gate, so later hits inside the window
		// still play effects but earn no stars.
		if(canReward){
			RaceController.instance.GetCharacterGOByViewID(ownerViewID).GetComponent<CharacterDirector>().ReportWeaponHit((int) weaponID, (int) starBonus, characterGO.GetPhotonView().viewID);
			StartCoroutine(ResetCanReward());
		}
	}

	private IEnumerator ResetCanReward(){
		if(canReward){
			canReward = false;
			// The timer counts down by frame time, so at 60 fps the one-second window lasts about
			// 60 frames.
			float timer = rewardStarTime;
			while(timer > 0){
				timer -= Time.deltaTime;
				yield return null;
			}
			canReward = true;
		}
	}
}
