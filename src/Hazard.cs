using UnityEngine;

/// <summary>
/// A deadly part of a stage. A racer whose collider meets a hazard (tag "Hazard", or "FallHazard" for
/// a hole) is killed with the hazard's reaction and comes back after respawnTime at respawnPosition,
/// at once or, when useDelay is set, after delayTime. The racer's own trigger (CharacterDirector) makes
/// the attack; each kind of hazard sets its defaults in Start unless OverrideDefaultValues keeps the
/// values set on the object.
/// </summary>
public class Hazard : MonoBehaviour
{
	/// <summary>
	/// The reactions hazards use, so a hazard names them as Hazard.ReactionID.FallHole.
	/// </summary>
	public static class ReactionID
	{
		public const global::ReactionID InheritVelocity = global::ReactionID.InheritVelocity;
		public const global::ReactionID FallHole = global::ReactionID.FallHole;
		public const global::ReactionID Burn = global::ReactionID.Burn;
	}

	public global::ReactionID reactionID;
	public float respawnTime = 1.5f;
	public Transform respawnPosition;

	public bool useDelay;
	public float delayTime;

	public bool OverrideDefaultValues;

	/// <summary>
	/// The hazard's own effects when something meets it; the hit itself is the racer's to take.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider iCollider)
	{
	}
}
