// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dAnimatedSprite), with the members src calls: a
// clip plays for a plain fixed length (there is no art to say otherwise), and an animated sprite can be held on its frame.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Every clip lasts this long, in seconds.</summary>
	public const float ClipLength = 1f;

	float clipTime;
	bool playing;

	/// <summary>Plays the clip from its start.</summary>
	public void Play() { clipTime = 0f; playing = true; }

	void Update()
	{
		if (!playing) return;
		clipTime += Time.deltaTime;
		if (clipTime >= ClipLength) playing = false;
	}
}

public class tk2dAnimatedSprite : tk2dSprite
{
	/// <summary>True once the clip is held on its current frame: nothing moves it on.</summary>
	public bool Paused { get; private set; }

	public void Pause() { Paused = true; }
}
