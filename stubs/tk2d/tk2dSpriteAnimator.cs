// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dAnimatedSprite): a clip is played by name over
// frames for a plain fixed length, then the completion delegate is called (a looping clip goes round again).
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Every clip lasts this long, in seconds: there is no art to say otherwise.</summary>
	public const float ClipLength = 1f;

	public string defaultClipName = "default";
	public bool playAutomatically;
	public bool loop;
	/// <summary>Called with the animator and the clip's name when a clip that does not loop has played to its end.</summary>
	public System.Action<tk2dSpriteAnimator, string> AnimationCompleted;

	string clip;
	float clipTime;
	bool playing, paused;

	/// <summary>The name of the clip being played (or last played); null before any.</summary>
	public string CurrentClip { get { return clip; } }
	public float ClipTime { get { return clipTime; } }
	public bool IsPlaying { get { return playing && !paused; } }
	public bool Paused { get { return paused; } }

	void Start() { if (playAutomatically && !playing) Play(); }

	public void Play() { Play(clip ?? defaultClipName); }
	/// <summary>Plays the named clip from its start.</summary>
	public void Play(string name) { clip = name; clipTime = 0f; playing = true; paused = false; }
	public void Stop() { playing = false; paused = false; }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	void Update()
	{
		if (!playing || paused) return;
		clipTime += Time.deltaTime;
		if (clipTime < ClipLength) return;
		if (loop) { clipTime %= ClipLength; return; }
		clipTime = ClipLength;
		playing = false;
		if (AnimationCompleted != null) AnimationCompleted(this, clip);
	}
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public string defaultClipName = "default";
	public bool playAutomatically;
	public bool loop;
	/// <summary>Called when a clip that does not loop has played to its end.</summary>
	public AnimationCompleteDelegate animationCompleteDelegate;

	string clip;
	float clipTime;
	bool playing, paused;

	public string CurrentClip { get { return clip; } }
	public float ClipTime { get { return clipTime; } }
	public bool IsPlaying { get { return playing && !paused; } }
	public bool Paused { get { return paused; } }

	void Start() { if (playAutomatically && !playing) Play(); }

	public void Play() { Play(clip ?? defaultClipName); }
	public void Play(string name) { clip = name; clipTime = 0f; playing = true; paused = false; }
	public void Stop() { playing = false; paused = false; }
	/// <summary>Holds the clip on its current frame until Resume.</summary>
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	void Update()
	{
		if (!playing || paused) return;
		clipTime += Time.deltaTime;
		if (clipTime < tk2dSpriteAnimator.ClipLength) return;
		if (loop) { clipTime %= tk2dSpriteAnimator.ClipLength; return; }
		clipTime = tk2dSpriteAnimator.ClipLength;
		playing = false;
		if (animationCompleteDelegate != null) animationCompleteDelegate(this, 0);
	}
}
