/*
 * Holds a static lookup of weapon stat descriptors keyed by string. Each descriptor pairs a
 * WeaponStatType value with a display name and an array of names, all set once through the
 * constructor.
 */
using System.Collections.Generic;

public class WeaponStat
{
	/// <summary>
	/// Keys match the WeaponStatType member names. For example, "killTime" maps to
	/// WeaponStatType.killTime with the display name "Max Kill Time". Each array holds one string,
	/// the same as the display name except for weaponInfo. Looking up a key not listed here throws
	/// KeyNotFoundException.
	/// </summary>
	public static Dictionary<string, WeaponStat> AllWeaponStats = new Dictionary<string, WeaponStat>
	{
		{
			"timeBetweenCreation",
			new WeaponStat(WeaponStatType.timeBetweenCreation, "Time Between Creation", new string[]
			{
				"Time Between Creation"
			})
		},
		{
			"numberToCreateByLevel",
			new WeaponStat(WeaponStatType.numberToCreateByLevel, "Amount Created", new string[]
			{
				"Amount Created"
			})
		},
		{
			"weaponInfo",
			new WeaponStat(WeaponStatType.weaponInfo, "dont", new string[]
			{
				"expose this"
			})
		},
		{
			"isSlowWeapon",
			new WeaponStat(WeaponStatType.isSlowWeapon, "Is a Slow Weapon", new string[]
			{
				"Is a Slow Weapon"
			})
		},
		{
			"deccelerationRate",
			new WeaponStat(WeaponStatType.deccelerationRate, "Decceleration Amount", new string[]
			{
				"Decceleration Amount"
			})
		},
		{
			"slowDuration",
			new WeaponStat(WeaponStatType.slowDuration, "Slow Duration", new string[]
			{
				"Slow Duration"
			})
		},
		{
			"killTime",
			new WeaponStat(WeaponStatType.killTime, "Max Kill Time", new string[]
			{
				"Max Kill Time"
			})
		},
		{
			"boostAmount",
			new WeaponStat(WeaponStatType.boostAmount, "Boost Amount", new string[]
			{
				"Boost Amount"
			})
		},
		{
			"boostRate",
			new WeaponStat(WeaponStatType.boostRate, "Boost Rate", new string[]
			{
				"Boost Rate"
			})
		},
		{
			"boostDuration",
			new WeaponStat(WeaponStatType.boostDuration, "Boost Duration", new string[]
			{
				"Boost Duration"
			})
		},
		{
			"attackRadius",
			new WeaponStat(WeaponStatType.attackRadius, "Area of Effect Radius", new string[]
			{
				"Area of Effect Radius"
			})
		},
		{
			"activeTime",
			new WeaponStat(WeaponStatType.activeTime, "Weapon's Active Time", new string[]
			{
				"Weapon's Active Time"
			})
		}
	};

	/// <summary>
	/// The names array is stored as passed, not copied, so the caller and the stat share it.
	/// </summary>
	public WeaponStat(WeaponStatType weaponStatType, string weaponStatName, string[] weaponStatNames)
	{
		this.weaponStatType = weaponStatType;
		this.weaponStatName = weaponStatName;
		this.weaponStatNames = weaponStatNames;
	}

	/// <summary>
	/// Private setters mean values can only change from inside this class after construction.
	/// </summary>
	public WeaponStatType weaponStatType { get; private set; }

	public string weaponStatName { get; private set; }

	public string[] weaponStatNames { get; private set; }
}
