using UnityEngine;

/// <summary>
/// The race countdown's animated vector sprite (an LWF movie): 3, 2, 1 and GO, each a one-shot span
/// of animationLength frames at 30 fps, shown while it plays and hidden when it is done.
/// </summary>
public class CountdownLWFSprite : MonoBehaviour
{
	public enum CountDownEnum
	{
		CountDown3,
		CountDown2,
		CountDown1,
		CountDownGO
	}

	public CountDownEnum currentAnimation { get; private set; }
	public bool isPlaying { get; private set; }

	protected int animationLength = 15;
	protected float tickRate = 1f / 30f;
	protected int currentFrame;
	protected float frameTimer;

	protected void Awake()
	{
		// The movie draws through a mesh renderer of its own, as LWF does in Unity.
		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
		renderer.enabled = false;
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
				currentFrame = animationLength - 1;
				isPlaying = false;
				renderer.enabled = false;
			}
		}
	}

	public void PlayAnimation(CountDownEnum countDown)
	{
		// The race hides the countdown between races; the next count shows it again.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		currentAnimation = countDown;
		currentFrame = 0;
		frameTimer = 0f;
		isPlaying = true;
		renderer.enabled = true;
	}
}
