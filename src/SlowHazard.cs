using UnityEngine;

/// <summary>
/// A part of a stage that slows a racer who runs into it (tag "SlowHazard"): the racer gets the
/// reaction for slowedDuration seconds, then races on. Each kind sets its defaults in Start unless
/// OverrideDefaultValues keeps the values set on the object.
/// </summary>
public class SlowHazard : MonoBehaviour
{
	public SlowedReactionID reactionID = SlowedReactionID.Trip;
	public float slowedDuration = 1f;

	public bool OverrideDefaultValues;

	/// <summary>
	/// Called when a racer runs into the hazard, before the racer is slowed.
	/// </summary>
	public virtual void OnHazardUsed()
	{
		SoundController.instance.PlaySound(new SoundEnum[2] { SoundEnum.SlowPadOil1, SoundEnum.SlowPadOil2 }, gameObject);
	}
}
