using UnityEngine;

/// <summary>
/// The racer's animated vector sprite (an LWF movie). Each CharacterAnimations value is a labelled
/// span of the movie's frames (half a second at the default tick); the movie steps one frame every tick seconds. A
/// looped animation wraps, a one-shot animation stops on its last frame and is done: then the
/// queued animation plays if there is one, else the default one (Run, or WeaponRun while a weapon
/// is held) plays looped.
/// </summary>
public class CharacterLWFSprite : LWFMovie
{
	public CharacterAnimations currentAnimation { get; private set; }
	public CharacterAnimations defaultAnimation { get; private set; }
	public bool isVisible { get; private set; }

	protected bool hasQueuedAnimation;
	protected CharacterAnimations queuedAnimation;
	protected float queuedAnimationTime;

	/// <summary>
	/// A throw holds its last frame until the weapon leaves the hand at this network time.
	/// </summary>
	protected double releaseTime;
	protected bool isHoldingLastFrame;

	/// <summary>
	/// The hand and its angle in the sprite's own space, where a held weapon is placed.
	/// </summary>
	protected Vector3 heldWeaponPosition = new Vector3(0.4f, 0.9f, -0.05f);
	protected Vector3 heldWeaponRotation = Vector3.zero;

	protected CharacterDirector characterDirector;

	protected override void Awake()
	{
		base.Awake();
		currentAnimation = CharacterAnimations.None;
		defaultAnimation = CharacterAnimations.Run;
		isVisible = true;
	}

	protected void Start()
	{
		// In a race the sprite sits under its racer; a respawn shows it again where it belongs.
		characterDirector = GetComponentInParent<CharacterDirector>();
		if (characterDirector != null)
		{
			characterDirector.characterRespawnDelegate += CharacterRespawnHandler;
		}
	}

	protected void OnDestroy()
	{
		if (characterDirector != null)
		{
			characterDirector.characterRespawnDelegate -= CharacterRespawnHandler;
		}
		characterDirector = null;
	}

	protected override void Update()
	{
		if (hasQueuedAnimation && queuedAnimationTime > 0f && Time.time >= queuedAnimationTime)
		{
			PlayQueuedAnimation();
		}

		if (isPlaying)
		{
			base.Update();
		}
		else if (isHoldingLastFrame && PhotonNetwork.time >= releaseTime)
		{
			isHoldingLastFrame = false;
			AnimationDone();
		}
	}

	protected override void MovieDone()
	{
		if (PhotonNetwork.time < releaseTime)
		{
			isHoldingLastFrame = true;
		}
		else
		{
			AnimationDone();
		}
	}

	protected void AnimationDone()
	{
		if (hasQueuedAnimation)
		{
			// A delayed queue holds this last frame until its time comes (see Update).
			if (queuedAnimationTime <= 0f)
			{
				PlayQueuedAnimation();
			}
		}
		else
		{
			PlayAnimation(defaultAnimation, true);
		}
	}

	protected void PlayQueuedAnimation()
	{
		CharacterAnimations anim = queuedAnimation;
		PlayAnimation(anim, false);
	}

	public void PlayAnimation(CharacterAnimations anim, bool looped = false)
	{
		currentAnimation = anim;
		PlayMovie(looped);

		hasQueuedAnimation = false;
		isHoldingLastFrame = false;
		releaseTime = 0;
	}

	/// <summary>
	/// Plays anim, then queuedAnimation once delay seconds have passed, or when anim is done if
	/// there is no delay.
	/// </summary>
	public void PlayAnimation(CharacterAnimations anim, CharacterAnimations queuedAnimation, float delay = 0f, bool looped = false)
	{
		PlayAnimation(anim, looped);

		this.queuedAnimation = queuedAnimation;
		hasQueuedAnimation = true;
		queuedAnimationTime = delay > 0f ? Time.time + delay : 0f;
	}

	/// <summary>
	/// Plays the throw and holds its last frame until activationTime, when the weapon is released.
	/// </summary>
	public void PlayThrowingAnimation(CharacterAnimations anim, double activationTime)
	{
		PlayAnimation(anim, false);
		releaseTime = activationTime;
	}

	public void SetDefaultAnimation(CharacterAnimations anim)
	{
		defaultAnimation = anim;
	}

	public Vector3 GetHeldWeaponPosition()
	{
		return heldWeaponPosition;
	}

	public Vector3 GetHeldWeaponRotation()
	{
		return heldWeaponRotation;
	}

	public void SetCharacterSpriteVisible(bool visible)
	{
		isVisible = visible;
		renderer.enabled = visible;
	}

	protected void CharacterRespawnHandler(CharacterDirector cd)
	{
		// Reactions hide the sprite or push it back or forward; the respawned racer is whole again.
		transform.localPosition = Vector3.zero;
		SetCharacterSpriteVisible(true);
		PlayAnimation(defaultAnimation, true);
	}
}
