using UnityEngine;

/// <summary>
/// The race countdown's animated vector sprite (an LWF movie): 3, 2, 1 and GO, each a one-shot span
/// of animationLength frames at 30 fps, shown while it plays and hidden when it is done.
/// </summary>
public class CountdownLWFSprite : LWFMovie
{
	public enum CountDownEnum
	{
		CountDown3,
		CountDown2,
		CountDown1,
		CountDownGO
	}

	public CountDownEnum currentAnimation { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		renderer.enabled = false;
	}

	protected override void MovieDone()
	{
		renderer.enabled = false;
	}

	public void PlayAnimation(CountDownEnum countDown)
	{
		// The race hides the countdown between races; the next count shows it again.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		currentAnimation = countDown;
		PlayMovie(false);
		renderer.enabled = true;
	}
}
