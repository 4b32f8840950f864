using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Training data for one academy stat; the current level, busy state and academy level always
/// come from AcademyModel, so nothing here caches them. A stat starts at level 0 (untrained) and
/// training it to level n needs the Academy at level n.
/// </summary>
public class AcademyInfo : Upgradables {
	private float[] stats;
	
	/// <summary>
	/// iDiamondCosts is the table's instant price column; instant prices are worked out from the
	/// cost and duration (Currency.CalculateInstantUpgradeCost) as for every upgradable, so it is
	/// not kept.
	/// </summary>
	public AcademyInfo(AcademyType academyType,
	                   int         maxLevel,
	                   float[]     stats,
	                   Currency[]  upgradeCosts,
	                   float[]     upgradeDurations,
	                   int[]       upgradeXPRewards,
	                   int[]       iDiamondCosts)
	{
		this.academyType = academyType;
		this.maxLevel = maxLevel;
		this.stats = stats;
		this.upgradeCosts = upgradeCosts;
		this.upgradeDurations = upgradeDurations;
		this.upgradeXPRewards = upgradeXPRewards;
		
		// Level n (index n - 1) unlocks at Academy level n, as the upgrade panel's "Req. Academy
		// Lv." shows.
		this.upgradeUnlockLevels = new int[maxLevel];
		for(int i = 0; i < maxLevel; i++) {
			this.upgradeUnlockLevels[i] = i + 1;
		}
	}
	
	public override int Level {
		get {
			return AcademyModel.instance.GetAcademyLevel(academyType);
		}
	}
	
	public override bool ShopBusy {
		get {
			return AcademyModel.instance.Busy;
		}
	}
	
	public override int LevelToCheckForUnlock {
		get {
			return AcademyModel.instance.Level;
		}
	}
	
	public override string Name {
		get {
			return academyType.ToString();
		}
	}
	
	// AcademyInfo-specific methods
	
	public AcademyType academyType {get; private set;}
	
	public float CurrentStat {
		get { return GetStatAtLevel(Level); }
	}
	
	/// <summary>
	/// The stat's value at a level: 0 untrained (level 0 or less), -1 beyond maxLevel.
	/// </summary>
	public float GetStatAtLevel(int level) {
		if(level <= 0) { return 0; }
		if(level > maxLevel) { return -1; }
		return stats[level - 1];
	}
	
	// Upgradables methods that need to be implemented in the subclass
	
	public override bool Upgrade() {
		return AcademyModel.instance.UpgradeAcademyStat(academyType);
	}
	
	protected override void InstantUpgradeFinished(Dictionary<string,object> iResult, object iSenderID) {
		AcademyModel.instance.InstantUpgradeItemFinished(iResult, iSenderID);
	}
	
	protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint {
		get {
			return delegate(int iDiamondCost, ServerController.ConnectionSuccessfulDelegate iSuccess, ServerController.ConnectionFailedDelegate iFailed, object iSenderID) {
				ServerController.instance.UpgradeStatInstant(academyType, iDiamondCost, iSuccess, iFailed, iSenderID);
			};
		}
	}
}
