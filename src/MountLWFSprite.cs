using UnityEngine;

/// <summary>
/// The mount's animated vector sprite (an LWF movie). Each MountAnimations value is a labelled span
/// of animationLength frames; the movie steps one frame every tick seconds. A looped animation
/// wraps; a one-shot animation stops on its last frame and reports that it is done with its frame
/// span (the Mount decides what plays next), or plays the queued animation if one was given.
/// </summary>
public class MountLWFSprite : MonoBehaviour
{
	/// <summary>
	/// Which monster and evolution this movie shows; the mount button's icon is picked by them.
	/// </summary>
	public MonsterID mountID;
	public int mountLevel;

	public MountAnimations defaultAnimation = MountAnimations.Run;

	public MountAnimations currentAnimation { get; private set; }
	public int currentFrame { get; private set; }

	public delegate void AnimationStartDelegate(MountAnimations animation);
	public delegate void AnimationCompleteDelegate(int startFrame, int endFrame);

	public AnimationStartDelegate animationStartDelegate;
	public AnimationCompleteDelegate animationCompleteDelegate;

	/// <summary>
	/// Frames in every animation span, and seconds per frame at the movie's own rate (30 fps).
	/// </summary>
	protected int animationLength = 15;
	protected float defaultTick = 1f / 30f;
	protected float tickRate;
	protected float frameTimer;

	protected bool isPlaying;
	protected bool isLooped;

	protected bool hasQueuedAnimation;
	protected MountAnimations queuedAnimation;

	/// <summary>
	/// Where the rider sits on the mount, and at what angle, in the mount's own space.
	/// </summary>
	protected Vector3 characterPosition = new Vector3(0f, 1.5f, -0.05f);
	protected Vector3 characterRotation = Vector3.zero;

	protected void Awake()
	{
		// The movie draws through a mesh renderer of its own, as LWF does in Unity.
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}

		currentAnimation = defaultAnimation;
		tickRate = defaultTick;
	}

	protected void Update()
	{
		if (!isPlaying)
		{
			return;
		}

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
					AnimationDone();
				}
			}
		}
	}

	protected void AnimationDone()
	{
		if (hasQueuedAnimation)
		{
			PlayAnimation(queuedAnimation, true);
			return;
		}

		if (animationCompleteDelegate != null)
		{
			int startFrame = (int)currentAnimation * animationLength;
			animationCompleteDelegate(startFrame, startFrame + animationLength - 1);
		}
	}

	public void PlayAnimation(MountAnimations anim, bool looped)
	{
		currentAnimation = anim;
		currentFrame = 0;
		frameTimer = 0f;
		isLooped = looped;
		isPlaying = true;
		hasQueuedAnimation = false;

		if (animationStartDelegate != null)
		{
			animationStartDelegate(anim);
		}
	}

	/// <summary>
	/// Plays anim once, then queuedAnimation looped.
	/// </summary>
	public void PlayAnimation(MountAnimations anim, MountAnimations queuedAnimation)
	{
		PlayAnimation(anim, false);

		this.queuedAnimation = queuedAnimation;
		hasQueuedAnimation = true;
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
	/// normally).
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

	public Vector3 GetCharacterPosition()
	{
		return characterPosition;
	}

	public Vector3 GetCharacterRotation()
	{
		return characterRotation;
	}
}
