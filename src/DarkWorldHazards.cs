/*
 * Sets default collision reactions for three dark-world hazards: at Start, unless
 * OverrideDefaultValues is set, each uses InheritVelocity and its own respawnTime (1.5, 1 or 1.6
 * seconds).
 */
using UnityEngine;

public class DarkBallHazard : Hazard
{
	private void Start()
	{
		if(!OverrideDefaultValues)
		{
			reactionID=ReactionID.InheritVelocity;
			respawnTime=1.5f;
		}
	}
}

public class DarkSpikeHazard : Hazard
{
	private void Start()
	{
		if(!OverrideDefaultValues)
		{
			reactionID=ReactionID.InheritVelocity;
			respawnTime=1f;
		}
	}
}

public class DarkSpinnerHazard : SpinHazard
{
	public override void Start ()
	{
		// The SpinHazard base setup runs before these defaults are applied.
		base.Start ();		
		if(!OverrideDefaultValues)
		{
			reactionID=ReactionID.InheritVelocity;
			respawnTime=1.6f;
		}
	}
}
