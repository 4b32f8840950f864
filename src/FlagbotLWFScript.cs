using UnityEngine;

/// <summary>
/// The flag robot's animated vector sprite (an LWF movie) at the start and at the finish line: it
/// waits (looped) and waves its flag (once, then waits again). Each animation is a span of
/// animationLength frames at 30 fps.
/// </summary>
public class FlagbotLWFScript : LWFMovie
{
	public enum FlagbotEnum
	{
		StartWait,
		StartWave,
		EndWait,
		EndWave
	}

	public FlagbotEnum currentAnimation { get; private set; }

	protected override void MovieDone()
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
		PlayMovie(looped);
	}

	/// <summary>
	/// The finish-line robot waves for a racer crossing the line.
	/// </summary>
	public void PlayEndWave()
	{
		PlayAnimation(FlagbotEnum.EndWave, false);
	}
}
