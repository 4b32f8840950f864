// Stand-in for the LWF runtime, the player of the vector animations (LWF movies) that the game's *LWFSprite scripts
// drive: a movie of spans of frames, stepped one frame a tick, drawn through a mesh renderer of its own. Nothing is drawn.
using UnityEngine;

public class LWFMovie : MonoBehaviour
{
	public int currentFrame { get; private set; }
	public bool isPlaying { get; private set; }

	/// <summary>
	/// Frames in every animation span, and seconds per frame at the movie's own rate (30 fps).
	/// </summary>
	protected int animationLength = 15;
	protected float defaultTick = 1f / 30f;
	protected float tickRate = 1f / 30f;
	protected float frameTimer;
	protected bool isLooped;

	protected virtual void Awake()
	{
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	protected virtual void Update()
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
			if (currentFrame < animationLength)
			{
				continue;
			}
			if (isLooped)
			{
				currentFrame = 0;
				continue;
			}
			currentFrame = animationLength - 1;
			isPlaying = false;
			MovieDone();
		}
	}

	/// <summary>
	/// Plays a span from its first frame; a looped span wraps, a one-shot span stops on its last frame.
	/// </summary>
	protected void PlayMovie(bool looped)
	{
		currentFrame = 0;
		frameTimer = 0f;
		isLooped = looped;
		isPlaying = true;
	}

	/// <summary>
	/// A one-shot span has stopped on its last frame.
	/// </summary>
	protected virtual void MovieDone()
	{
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
		tickRate = isPlaybackSpeed ? defaultTick / tick : tick;
	}
}
