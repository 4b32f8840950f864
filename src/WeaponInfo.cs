/*
 * Holds one weapon's upgrade data and links it to the weapon shop. It reads the weapon's current
 * level and the shop's state from the WeaponShopModel singleton and sends upgrades to that model
 * and to ServerController. The constructor fills the fixed tables, while InitializeFromWeaponInfo
 * supplies the weapons-created table and must run before GetWeaponsCreatedByLevel or
 * CurrentWeaponsCreated. All per-level getters take 1-based levels and return -1 when the level is
 * out of range.
 */
using UnityEngine;
using System.Collections.Generic;


public class WeaponInfo : Upgradables {
	/// <summary>
	/// Scales the quadratic curve used in GetDisplayDamageAtLevel.
	/// </summary>
	private float damageDisplayFactor;
	private float[] weaponStarBonuses;
	/// <summary>
	/// Stays null until InitializeFromWeaponInfo is called.
	/// </summary>
	private int[] weaponsCreatedByLevel;
	
	private Dictionary<string, object> otherInfo;
	
	public WeaponInfo(WeaponID weaponID,
	                   WeaponType weaponType,
	                   int         maxLevel,
	                   float       damageDisplayFactor,
	                   float[]     weaponStarBonuses,
	                   Currency[]  upgradeCosts,
	                   float[]     upgradeDurations,
	                   int[]       upgradeUnlockLevels,
	                   int[]       upgradeXPRewards)
	{
		this.weaponID = weaponID;
		this.weaponType = weaponType;
		this.maxLevel = maxLevel;
		this.damageDisplayFactor = damageDisplayFactor;
		this.weaponStarBonuses = weaponStarBonuses;
		this.upgradeCosts = upgradeCosts;
		this.upgradeDurations = upgradeDurations;
		this.upgradeUnlockLevels = upgradeUnlockLevels;
		this.upgradeXPRewards = upgradeXPRewards;
	}
	
	public override int Level {
		get {
			// The level is read from the shop model each time, so it follows upgrades without this
			// object being updated.
			return WeaponShopModel.instance.GetWeaponLevel(weaponID);
		}
	}
	
	public override bool ShopBusy {
		get {
			return WeaponShopModel.instance.Busy;
		}
	}
	
	public override int LevelToCheckForUnlock {
		get {
			return WeaponShopModel.instance.Level;
		}
	}
	
	public override string Name {
		get {
			return weaponID.ToString();
		}
	}
	
	// WeaponInfo-specific methods
	
	public WeaponID weaponID {get; private set;}
	public WeaponType weaponType {get; private set;}
	
	public float CurrentDisplayDamage {
		get { return GetDisplayDamageAtLevel(Level); }
	}
	
	public float CurrentWeaponStarBonus {
		get { return GetWeaponStarBonusesAtLevel(Level); }
	}
	
	public float CurrentWeaponsCreated {
		get { return GetWeaponsCreatedByLevel(Level); }
	}
	
	public void InitializeFromWeaponInfo(int[] weaponsCreatedByLevel, Dictionary<string, object> otherInfo) {
		this.weaponsCreatedByLevel = weaponsCreatedByLevel;
		this.otherInfo = otherInfo;
	}
	
	// Upgradables methods that need to be implemented in the subclass
	// These should mostly be one- or two-line methods to provide the appropriate method calls
	// into the appropriate model.
	
	public override bool Upgrade() {
		return WeaponShopModel.instance.UpgradeWeapon(weaponID);
	}
	
	protected override void InstantUpgradeFinished(Dictionary<string,object> iResult, object iSenderID) {
		WeaponShopModel.instance.InstantUpgradeItemFinished(iResult, iSenderID);
	}
	
	/// <summary>
	/// The base class is given this endpoint for instant upgrades, and its result goes through
	/// InstantUpgradeFinished to the model.
	/// </summary>
	protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint {
		get { return ServerController.instance.UpgradeWeaponInstant; }
	}
	
	// WeaponInfo-specific shared methods
	
	public int GetDisplayDamageAtLevel(int level) {
		// The range check uses maxLevel, so an unowned weapon at level 0 returns -1.
		if(level > maxLevel || level <= 0) { return -1; }
		// For example, with a factor of 2 at level 5: (5+5)² = 100, then ×0.6×2 = 120, plus 10
		// gives 130.
		return Mathf.RoundToInt(10 + damageDisplayFactor * .6f * Mathf.Pow(level + 5, 2));
	}
	
	public float GetWeaponStarBonusesAtLevel(int level) {
		// Levels are 1-based, so with 3 bonuses, level 3 reads index 2, and level 0 or level 4
		// returns -1.
		if(level <= weaponStarBonuses.Length && level > 0) { 
			return weaponStarBonuses[level - 1];
		}
		return -1;
	}
	
	public float GetWeaponsCreatedByLevel(int level) {
		// Uses the same 1-based indexing and needs InitializeFromWeaponInfo to have run first.
		if(level <= weaponsCreatedByLevel.Length && level > 0) {
			return weaponsCreatedByLevel[level - 1];
		}
		return -1;
	}
}
