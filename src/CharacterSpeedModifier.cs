/*
 * Sums timed speed boosts, which may arrive as Photon RPCs, into two per-frame totals. Awake
 * creates one list per ModifierType value. AddSpeedModifier appends items, except UberBoost, which
 * keeps one item and overwrites it. Each Update ages every item, sums BoostAmount and
 * AccelerationRate over the items still running, removes expired ones and caps the boost at 2. The
 * totals reflect the most recent Update.
 */
using UnityEngine;

public class CharacterSpeedModifier : Photon.MonoBehaviour
{
	protected const float MAX_BOOST_AMOUNT = 2.0f;

	#region Public Properties

	public float TotalBoostAmount { get; protected set; }
	public float TotalAccelerationRate {get; protected set;}

	#endregion

	#region Instance Fields

	private System.Collections.Generic.List<SpeedModifierItem>[] allSpeedModifiers;


	/// <summary>
	/// The enum's values are used as array indexes, so they must run from 0 to count-1.
	/// </summary>
	private static int MODIFIER_COUNT = System.Enum.GetNames(typeof(ModifierType)).Length;
	#endregion

	protected void Awake()
	{
		allSpeedModifiers = new System.Collections.Generic.List<SpeedModifierItem>[MODIFIER_COUNT];
		for (int i = 0; i < MODIFIER_COUNT; ++i)
		{
			allSpeedModifiers[i] = new System.Collections.Generic.List<SpeedModifierItem>();
		}
	}

	protected void Update()
	{
		TotalBoostAmount = 0.0f;
		TotalAccelerationRate = 0.0f;
		for (int i = 0; i < MODIFIER_COUNT; ++i)
		{
			// The loop runs backwards so RemoveAt does not skip items. An item with duration 0.01
			// and a frame time of 0.016 is counted once, then removed on the next frame.
			for (int j = allSpeedModifiers[i].Count - 1; j >= 0; --j)
			{
				if (allSpeedModifiers[i][j].Duration > 0.0f)
				{
					allSpeedModifiers[i][j].Duration -= Time.deltaTime;
					TotalBoostAmount += allSpeedModifiers[i][j].BoostAmount;
					TotalAccelerationRate += allSpeedModifiers[i][j].AccelerationRate;
				}
				else
				{
					allSpeedModifiers[i].RemoveAt(j);
				}
			}
		}

		// Only the boost is capped. Boosts of 1.5 and 1.0 give 2.0, while acceleration rates add
		// up without a limit.
		if (TotalBoostAmount > MAX_BOOST_AMOUNT)
		{
			TotalBoostAmount = MAX_BOOST_AMOUNT;
		}
	}

	private class SpeedModifierItem
	{
		public float BoostAmount;
		public float AccelerationRate;
		public float Duration;

		public SpeedModifierItem()
		{
			Reset();
		}

		public SpeedModifierItem(float boostAmount, float accelerationRate, float duration)
		{
			SetValues(boostAmount, accelerationRate, duration);
		}

		public void SetValues(float boostAmount, float accelerationRate, float duration)
		{
			BoostAmount = boostAmount;
			AccelerationRate = accelerationRate;
			Duration = duration;
		}

		public void Reset()
		{
			BoostAmount = 0.0f;
			AccelerationRate = 0.0f;
			Duration = 0.0f;
		}
	}

	[RPC]
	public void AddSpeedModifier(int modifierType, float boostAmount, float accelerationRate, float duration, PhotonMessageInfo info = null)
	{
		ModifierType type = (ModifierType)modifierType;

		float newDuration = duration;
		if (PhotonNetwork.offlineMode == false && info != null)
		{
			// Subtracts the transit time. A 3-second modifier sent 0.2 seconds ago runs for 2.8
			// seconds. If the delay exceeds the duration, the item is dropped on the next Update
			// without ever counting.
			newDuration -= (float)(PhotonNetwork.time - info.timestamp);
		}

		// Out-of-range types are ignored.
		if (allSpeedModifiers == null || modifierType < 0 || modifierType >= allSpeedModifiers.Length || allSpeedModifiers[modifierType] == null)
		{
			return;
		}

		// UberBoost replaces the previous values instead of stacking. Every other type adds a
		// separate entry.
		if (type == ModifierType.UberBoost)
		{
			if (allSpeedModifiers[modifierType].Count == 0)
			{
				allSpeedModifiers[modifierType].Add(new SpeedModifierItem(boostAmount, accelerationRate, newDuration));
			}
			else if (allSpeedModifiers[modifierType][0] != null)
			{
				allSpeedModifiers[modifierType][0].SetValues(boostAmount, accelerationRate, newDuration);
			}
		}
		else
		{
			allSpeedModifiers[modifierType].Add(new SpeedModifierItem(boostAmount, accelerationRate, newDuration));
		}
	}

	public void ResetSpeedModifier(ModifierType type)
	{
		// The totals keep their old values until the next Update.
		allSpeedModifiers[(int)type].Clear();
	}

	public void ResetAllSpeedModifiers()
	{
		for (int i = 0; i < MODIFIER_COUNT; ++i)
		{
			allSpeedModifiers[i].Clear();
		}
	}
}
