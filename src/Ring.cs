using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ring welded from seven gems of one kind: its colour and level are the gems', its stats come
/// from the server. An attached glowstone doubles the stats until glowstoneEndTime. The ring's
/// effects are applied while it is equipped (in RingShopModel's ring list); PlayerModel.GetRingBonus
/// reads the stats of the equipped rings each time it is asked, so applying them is marking the
/// ring as counted.
/// </summary>
public class Ring
{
	public string UUID { get; private set; }
	public int level { get; private set; }
	public GemColor color { get; private set; }
	public List<RingStat> stats { get; private set; }
	
	/// <summary>
	/// DateTime.MinValue when no glowstone was ever attached.
	/// </summary>
	public DateTime glowstoneEndTime { get; private set; }
	
	private bool effectsApplied;
	
	public Ring(string iUUID, int iLevel, GemColor iColor, List<RingStat> iStats)
	{
		UUID = iUUID;
		level = iLevel;
		color = iColor;
		stats = iStats;
		glowstoneEndTime = DateTime.MinValue;
	}
	
	/// <summary>
	/// Measured on the game clock, the one the glowstone's end time is set from.
	/// </summary>
	public bool GlowstoneActive
	{
		get { return glowstoneEndTime > GameModel.instance.GetCurrentTime(); }
	}
	
	public void ApplyEffects()
	{
		if (effectsApplied) return;
		effectsApplied = true;
		LogEffects("applied");
	}
	
	public void RemoveEffects()
	{
		if (!effectsApplied) return;
		effectsApplied = false;
		LogEffects("removed");
	}
	
	/// <summary>
	/// A new glowstone: the stats count twice until iEndTime.
	/// </summary>
	public void AttachGlowStone(DateTime iEndTime)
	{
		glowstoneEndTime = iEndTime;
		if (effectsApplied)
		{
			LogEffects("doubled by a glowstone");
		}
	}
	
	/// <summary>
	/// The glowstone end time as the server keeps it (DateTime.MinValue for none).
	/// </summary>
	public void SetGlowstone(DateTime iEndTime)
	{
		glowstoneEndTime = iEndTime;
	}
	
	private void LogEffects(string iChange)
	{
		int factor = GlowstoneActive ? 2 : 1;
		foreach (RingStat stat in stats)
		{
			Debug.Log("Ring " + UUID + " " + iChange + ": " + stat.ringStatID + " +" + (stat.magnitude * factor) + "%");
		}
	}
	
	public override string ToString()
	{
		return "Lv" + level + " " + color + " ring " + UUID;
	}
}
