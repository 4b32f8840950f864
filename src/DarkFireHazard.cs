/// <summary>
/// Deals dark fire hazard damage.
/// </summary>

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DarkFireHazard : Hazard {
	
	ParticleSystem[] PSGO;
	
	// Use this for initialization
	void Start () {
		// Hide and stop all particle systems initially.
		PSGO = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem PS in PSGO) {
			PS.Stop();
			PS.gameObject.SetActive(false);
		}

		StartCoroutine(ActivateSoon());
		
		// Use the default values for this type of hazard.
		if (!OverrideDefaultValues) {
			useDelay = true;
			delayTime = 0.3f;
			reactionID = ReactionID.Burn;
			respawnTime = 1.2f;
		}
	}
	
	protected override void OnTriggerEnter(Collider iCollider) {
		// Sound plays only for the Character tag; base handling still runs for every collider.
		if (iCollider.tag == "Character") SoundController.instance.PlaySound (SoundEnum.FlamethrowerHit, transform.position);
		
		base.OnTriggerEnter (iCollider);
	}
	
	IEnumerator ActivateSoon() {
		yield return new WaitForSeconds (2f);
		// Reuses the array from Start, since GetComponentsInChildren skips inactive objects and
		// would miss the hidden systems now.
		foreach (ParticleSystem PS in PSGO) {
			PS.gameObject.SetActive(true);
			PS.Play();
		}
	}
}
