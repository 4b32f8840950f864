using UnityEngine;

/// <summary>
/// The mount's animated vector sprite (an LWF movie). Each MountAnimations value is a labelled span
/// of animationLength frames; the movie steps one frame every tick seconds. A looped animation
/// wraps; a one-shot animation stops on its last frame and reports that it is done with its frame
/// span (the Mount decides what plays next), or plays the queued animation if one was given.
/// </summary>
public class MountLWFSprite : LWFMovie
{
	/// <summary>
	/// Which monster and evolution this movie shows; the mount button's icon is picked by them.
	/// </summary>
	public MonsterID mountID;
	public int mountLevel;

	public MountAnimations defaultAnimation = MountAnimations.Run;

	public MountAnimations currentAnimation { get; private set; }

	public delegate void AnimationStartDelegate(MountAnimations animation);
	public delegate void AnimationCompleteDelegate(int startFrame, int endFrame);

	public AnimationStartDelegate animationStartDelegate;
	public AnimationCompleteDelegate animationCompleteDelegate;

	protected bool hasQueuedAnimation;
	protected MountAnimations queuedAnimation;

	/// <summary>
	/// Where the rider sits on the mount, and at what angle, in the mount's own space.
	/// </summary>
	protected Vector3 characterPosition = new Vector3(0f, 1.5f, -0.05f);
	protected Vector3 characterRotation = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();
		currentAnimation = defaultAnimation;
	}

	protected override void MovieDone()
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
		PlayMovie(looped);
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

	public Vector3 GetCharacterPosition()
	{
		return characterPosition;
	}

	public Vector3 GetCharacterRotation()
	{
		return characterRotation;
	}
}
