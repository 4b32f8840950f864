using UnityEngine;

/// <summary>
/// A single ring bonus: which stat it affects and how much.
/// </summary>
public struct RingStat
{
	//stat identifier
	public RingStatType ringStatID;
	//corresponds to the amount of bonus it gives
	public int magnitude;
	
	public RingStat(RingStatType ringStatID, int magnitude)
	{
		this.ringStatID = ringStatID;
		this.magnitude = magnitude;
	}
	
	public override string ToString()
	{
		return ringStatID.ToString() + ": " + magnitude;
	}
}
