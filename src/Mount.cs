using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The base of every mount: the monster a racer rides for a while once the mount bar is full.
/// Activate boosts the rider, runs the attack (the mount's trigger collider is live between
/// StartAttack and StopAttack) and dismounts when the total duration is over. A racer the mount
/// touches is attacked at most once per cooldown: killed for mountKillTime, or slowed when
/// mountDoesSlowAttack. The numbers are the editor's per mount; these initialisers are plain ones.
/// </summary>
public class Mount : MonoBehaviour
{
	public CharacterDirector ownerPlayer { get; protected set; }
	public MountLWFSprite mountSprite { get; protected set; }
	/// <summary>
	/// The monster's level; it weighs against the victim's defence like a weapon's damage.
	/// </summary>
	public int attackPower { get; protected set; }

	// Ride
	public float mountBoost = 0.5f;
	public float mountAcceleration = 20f;
	public float mountTotalDuration = 3f;
	public float mountAttackDuration = 2f;

	// Attack
	public ReactionID reactionID = ReactionID.ExplodeAwayFrom;
	public float mountKillTime = 2f;

	public bool mountDoesSlowAttack = false;
	public SlowedReactionID slowedReactionID = SlowedReactionID.Default;
	public float mountSlowAttackAmount = -0.5f;
	public float mountSlowAttackDecceleration = 5f;
	public float mountSlowAttackDuration = 2f;

	public AudioClip activationSound;
	public AudioClip attackCharacterSound;
	public GameObject dismountPS;

	/// <summary>
	/// When each collider was last attacked in this ride; cleared on each activation.
	/// </summary>
	protected Dictionary<Collider, float> CooldownTimestamp;
	protected float attackCooldown = 1f;

	protected virtual void Awake()
	{
		CooldownTimestamp = new Dictionary<Collider, float>();

		// Harmless until the attack starts.
		collider.enabled = false;
	}

	public void Initialize(CharacterDirector owner, MountLWFSprite sprite, int attackPower)
	{
		ownerPlayer = owner;
		mountSprite = sprite;
		this.attackPower = attackPower;

		ownerPlayer.characterDismountedDelegate += DismountedHandler;
		mountSprite.animationCompleteDelegate += AnimationCompleteHandler;
		mountSprite.animationStartDelegate += AnimationStartHandler;
	}

	/// <summary>
	/// Runs on every client when the rider mounts; timeStamp is when the mount was sent, so the
	/// timers are shortened by the network delay.
	/// </summary>
	public virtual void Activate(double timeStamp)
	{
		CooldownTimestamp = new Dictionary<Collider, float>();

		SoundController.instance.PlaySound(activationSound, gameObject);
		mountSprite.PlayAnimation(MountAnimations.Run, true);

		float delay = (float)(PhotonNetwork.time - timeStamp);

		CancelInvoke();
		StartAttack();
		Invoke("StopAttack", mountAttackDuration - delay);
		Invoke("TimedDismount", mountTotalDuration - delay);

		ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration - delay);
	}

	/// <summary>
	/// Called on every client through the rider's InvokeMountMethod RPC; param[0] is the rider's
	/// view id, param[1] names the mount's method. A plain mount has none.
	/// </summary>
	public virtual void InvokeMountMethod(string[] param)
	{
	}

	protected virtual void StartAttack()
	{
		collider.enabled = true;
	}

	protected virtual void StopAttack()
	{
		collider.enabled = false;
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Character")
		{
			return;
		}

		CharacterDirector player = other.GetComponent<CharacterDirector>();
		if (player == null || player == ownerPlayer)
		{
			return;
		}

		float lastAttack;
		if (CooldownTimestamp.TryGetValue(other, out lastAttack) && Time.time - lastAttack < attackCooldown)
		{
			return;
		}
		CooldownTimestamp[other] = Time.time;

		AttackCharacter(player);
	}

	protected virtual void AttackCharacter(CharacterDirector player)
	{
		// Only the client that owns the hit racer applies the hit, so it lands once.
		if (player == null || !player.photonView.isMine)
		{
			return;
		}

		SoundController.instance.PlaySound(attackCharacterSound, gameObject);

		player.characterState.AttackCharacter(this, 1f);
	}

	/// <summary>
	/// The ride is over: the rider's owner tells every client to get off.
	/// </summary>
	protected void TimedDismount()
	{
		if (ownerPlayer.photonView.isMine)
		{
			ownerPlayer.photonView.RPC("GetOffMount", PhotonTargets.All);
		}
	}

	/// <summary>
	/// The rider got off, when the time was up or when hit: the attack and the boost end.
	/// </summary>
	protected virtual void DismountedHandler(CharacterDirector owner)
	{
		CancelInvoke();
		StopAttack();

		if (dismountPS != null)
		{
			Instantiate(dismountPS, transform.position, Quaternion.identity);
		}
		SoundController.instance.PlaySound(SoundEnum.MonsterDisappear, ownerPlayer.gameObject, 1.0f);

		ownerPlayer.characterState.speedModifier.ResetSpeedModifier(ModifierType.Mount);
	}

	protected virtual void AnimationStartHandler(MountAnimations animation)
	{
	}

	/// <summary>
	/// A one-shot animation is done: jumps fall on, anything else goes back to running.
	/// </summary>
	protected virtual void AnimationCompleteHandler(int startFrame, int endFrame)
	{
		MountAnimations currAni = mountSprite.currentAnimation;

		if (currAni == MountAnimations.JumpCrest ||
			currAni == MountAnimations.JumpDouble)
		{
			mountSprite.PlayAnimation(MountAnimations.JumpFall, true);
		}
		else
		{
			mountSprite.PlayAnimation(mountSprite.defaultAnimation, true);
		}
	}
}
