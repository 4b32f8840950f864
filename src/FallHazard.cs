using UnityEngine;

// FallHazard class causes the character to reset to one of the start positions
// as if he had fallen into a hole even though the level is totally flat
public class FallHazard : Hazard {
	// Use this for initialization
	void Start () {
        // Inspector values are kept when OverrideDefaultValues is set; otherwise these defaults
        // apply.
        if (!OverrideDefaultValues)
        {
            reactionID = Hazard.ReactionID.FallHole;
            respawnTime = 1.5f;
        }
	}
}
