using UnityEngine;

/// <summary>
/// The racer's animated vector sprite (an LWF movie). Each CharacterAnimations value is a labelled
/// span of animationLength frames in the movie; the movie steps one frame every tick seconds. A
/// looped animation wraps, a one-shot animation stops on its last frame and is done: then the
/// queued animation plays if there is one, else the default one (Run, or WeaponRun while a weapon
/// is held) plays looped.
/// </summary>
public class CharacterLWFSprite : MonoBehaviour
{
	public CharacterAnimations currentAnimation { get; private set; }
	public CharacterAnimations defaultAnimation { get; private set; }
	public int currentFrame { get; private set; }
	public bool isVisible { get; private set; }

	/// <summary>
	/// Frames in every animation span, and seconds per frame at the movie's own rate (30 fps), so a
	/// one-shot animation lasts half a second at the default tick.
	/// </summary>
	protected int animationLength = 15;
	protected float defaultTick = 1f / 30f;
	protected float tickRate;
	protected float frameTimer;

	protected bool isPlaying;
	protected bool isLooped;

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

	protected void Awake()
	{
		// The movie draws through a mesh renderer of its own, as LWF does in Unity.
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}

		currentAnimation = CharacterAnimations.None;
		defaultAnimation = CharacterAnimations.Run;
		tickRate = defaultTick;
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

	protected void Update()
	{
		if (hasQueuedAnimation && queuedAnimationTime > 0f && Time.time >= queuedAnimationTime)
		{
			PlayQueuedAnimation();
		}

		if (isPlaying)
		{
			frameTimer += Time.deltaTime;
			while (isPlaying && tickRate > 0f && frameTimer >= tickRate)
			{
				frameTimer -= tickRate;
				currentFrame++;

				if (currentFrame >= animationLength)
				{
					if (isLooped)
					{
						currentFrame = 0;
					}
					else
					{
						currentFrame = animationLength - 1;
						isPlaying = false;

						if (PhotonNetwork.time < releaseTime)
						{
							isHoldingLastFrame = true;
						}
						else
						{
							AnimationDone();
						}
					}
				}
			}
		}
		else if (isHoldingLastFrame && PhotonNetwork.time >= releaseTime)
		{
			isHoldingLastFrame = false;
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
		currentFrame = 0;
		frameTimer = 0f;
		isLooped = looped;
		isPlaying = true;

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

	public float GetDefaultTick()
	{
		return defaultTick;
	}

	/// <summary>
	/// Seconds per frame: a larger tick plays slower.
	/// </summary>
	public void SetTickRate(float tick)
	{
		tickRate = tick;
	}

	/// <summary>
	/// With isPlaybackSpeed the value is a speed against the movie's own rate instead (1 plays
	/// normally, 0.1 nearly stands still).
	/// </summary>
	public void SetTickRate(float tick, bool isPlaybackSpeed)
	{
		if (isPlaybackSpeed)
		{
			tickRate = defaultTick / tick;
		}
		else
		{
			tickRate = tick;
		}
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
