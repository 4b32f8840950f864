using UnityEngine;
using System.Collections.Generic;

public class MountTriceratops : Mount {
	public ParticleSystem bigSlamPS;
	public ParticleSystem slamPS;

	public Transform slamPosition;

	public Collider bigCollider;
	public Collider smallCollider;

	public AudioClip smashSound;

	/// <summary>
	/// Activate the specified timeStamp.
	/// Override base to add one extra animation in front, and then turn right back and go! 
	/// </summary>
	/// <param name="timeStamp">Time stamp.</param>
	public override void Activate(double timeStamp) {
		// Make grass and stuff react to us
		CooldownTimestamp = new Dictionary<Collider, float>();

		SoundController.instance.PlaySound(activationSound, gameObject);
		// change animation
		mountSprite.PlayAnimation(MountAnimations.Run, true);
		
		// if stop has earlier, cancel
		float localActivationTime = 0.3f - (float)(PhotonNetwork.time - timeStamp);
		// Clears timers from a previous activation, including pending collider disables and
		// dismount.
		CancelInvoke();
		Invoke ("StartAttack", localActivationTime);
		Invoke ("TimedDismount", mountTotalDuration);
		// disable colliders
		bigCollider.enabled = false;
		smallCollider.enabled = false;


		// boost
		ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration);
	}

	/// <summary>
	/// Start the attack.
	/// </summary>
	protected override void StartAttack() {

		// The big slam starts only if the mount is still running, so it does not cut into a jump
		// animation.
		MountAnimations t = mountSprite.currentAnimation;
		
		if(t == MountAnimations.Run) {
			mountSprite.PlayAnimation(MountAnimations.Special1, false);
		}

	}

	/// <summary>
	/// Disables the collider.
	/// </summary>
	void DisableBigCollider() {
		bigCollider.enabled = false;
	}

	/// <summary>
	/// Disables the collider.
	/// </summary>
	void DisableSmallCollider() {
		smallCollider.enabled = false;
	}

	/// <summary>
	/// Animation has completed. Handle next animation if any! 
	/// </summary>
	/// <param name="startFrame">Start frame.</param>
	/// <param name="endFrame">End frame.</param>
	protected override void AnimationCompleteHandler(int startFrame, int endFrame) {
		MountAnimations t = mountSprite.currentAnimation;

		if(t == MountAnimations.JumpCrest || t == MountAnimations.JumpDouble) {
			mountSprite.PlayAnimation(MountAnimations.JumpFall, true);
		}
		else if(t == MountAnimations.Special1) {
			mountSprite.PlayAnimation(MountAnimations.Run, false);
			bigCollider.enabled = true;
			Invoke ("DisableBigCollider", 0.1f);
			Instantiate(bigSlamPS, slamPosition.position, Quaternion.identity);
			SoundController.instance.PlaySound(smashSound, gameObject);
		}
		else if(t == MountAnimations.Run) {
			mountSprite.PlayAnimation(MountAnimations.Run, false);
			smallCollider.enabled = true;
			Invoke ("DisableSmallCollider", 0.1f);
			Instantiate(slamPS, slamPosition.position, Quaternion.identity);
			SoundController.instance.PlaySound(smashSound, gameObject);
		}
		else {
			// By default, start running again
			mountSprite.PlayAnimation(MountAnimations.Run, false);
		}
	}

	/// <summary>
	/// Animation has begun.
	/// </summary>
	protected override void AnimationStartHandler(MountAnimations animation) {
		// Jump start does the same short small-collider hit as a run loop.
		if(animation == MountAnimations.JumpStart) {
			// special jump animation start ("activation swipe")
			smallCollider.enabled = true;
			Invoke ("DisableSmallCollider", 0.1f);
			Instantiate(slamPS, slamPosition.position, Quaternion.identity);
			SoundController.instance.PlaySound(smashSound, gameObject);
		}
	}
}
