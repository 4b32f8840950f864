using UnityEngine;

/// <summary>
/// The flag robot's animated vector sprite (an LWF movie) at the start and at the finish line: it
/// waits (looped) and waves its flag (once, then waits again). Each animation is a span of
/// animationLength frames at 30 fps.
/// </summary>
public class FlagbotLWFScript : MonoBehaviour
{
	public enum FlagbotEnum
	{
		StartWait,
		StartWave,
		EndWait,
		EndWave
	}

	public FlagbotEnum currentAnimation { get; private set; }

	protected int animationLength = 15;
	protected float tickRate = 1f / 30f;
	protected int currentFrame;
	protected float frameTimer;
	protected bool isPlaying;
	protected bool isLooped;

	protected void Awake()
	{
		// The movie draws through a mesh renderer of its own, as LWF does in Unity.
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	protected void Update()
	{
		if (!isPlaying)
		{
			return;
		}

		frameTimer += Time.deltaTime;
		while (isPlaying && frameTimer >= tickRate)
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
					WaveDone();
				}
			}
		}
	}

	protected void WaveDone()
	{
		if (currentAnimation == FlagbotEnum.StartWave)
		{
			PlayAnimation(FlagbotEnum.StartWait);
		}
		else if (currentAnimation == FlagbotEnum.EndWave)
		{
			PlayAnimation(FlagbotEnum.EndWait);
		}
	}

	public void PlayAnimation(FlagbotEnum animation, bool looped = true)
	{
		currentAnimation = animation;
		currentFrame = 0;
		frameTimer = 0f;
		isLooped = looped;
		isPlaying = true;
	}

	/// <summary>
	/// The finish-line robot waves for a racer crossing the line.
	/// </summary>
	public void PlayEndWave()
	{
		PlayAnimation(FlagbotEnum.EndWave, false);
	}
}
