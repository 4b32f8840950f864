using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Upgrade data for one monster; the current level, busy state and shop level always come from
/// MonsterShopModel, so nothing here caches them. A monster grows through evolution stages 0, 1
/// and 2: each stage ends at its max level (10, 20, 30 in the data), where the monster cannot be
/// upgraded further but evolves (for gems) one level up into the next stage.
/// </summary>
public class MonsterInfo : Upgradables {
	/// <summary>
	/// Number of evolution stages; the data has one column per stage for max level, stars and XP.
	/// </summary>
	public const int MaxEvolution = 3;
	
	private float damageDisplayFactor;
	private int[] evolutionMaxLevels;
	private int[] evolutionStarRequirements;
	// One gem cost per evolution step, so one fewer than the stages.
	private Dictionary<Gem, int>[] evolveCosts;
	private float[] beanProductionRates;
	
	public MonsterInfo(MonsterID monsterID,
	                   int maxLevel,
	                   float damageDisplayFactor,
	                   int[] evolutionMaxLevels,
	                   int[] evolutionStarRequirements,
	                   Dictionary<Gem, int>[] evolveCosts,
	                   Currency[] upgradeCosts,
	                   float[] upgradeDurations,
	                   int[] upgradeUnlockLevels,
	                   int[] upgradeXPRewards,
	                   float[] beanProductionRates)
	{
		this.monsterID = monsterID;
		this.maxLevel = maxLevel;
		this.damageDisplayFactor = damageDisplayFactor;
		this.evolutionMaxLevels = evolutionMaxLevels;
		this.evolutionStarRequirements = evolutionStarRequirements;
		this.evolveCosts = evolveCosts;
		this.upgradeCosts = upgradeCosts;
		this.upgradeDurations = upgradeDurations;
		this.upgradeUnlockLevels = upgradeUnlockLevels;
		this.upgradeXPRewards = upgradeXPRewards;
		this.beanProductionRates = beanProductionRates;
	}
	
	/// <summary>
	/// 0 while the monster is not hatched or bought.
	/// </summary>
	public override int Level {
		get {
			return MonsterShopModel.instance.GetMonsterLevel(monsterID);
		}
	}
	
	public override bool ShopBusy {
		get {
			return MonsterShopModel.instance.Busy;
		}
	}
	
	public override int LevelToCheckForUnlock {
		get {
			return MonsterShopModel.instance.Level;
		}
	}
	
	public override string Name {
		get {
			return monsterID.ToString();
		}
	}
	
	// MonsterInfo-specific methods
	
	public MonsterID monsterID {get; private set;}
	
	/// <summary>
	/// The stage whose max level the current level has not passed: with max levels 10, 20, 30,
	/// levels 0 to 10 are stage 0, 11 to 20 stage 1, 21 to 30 stage 2.
	/// </summary>
	public int Evolution {
		get {
			int level = Level;
			for(int i = 0; i < MaxEvolution - 1; i++) {
				if(level <= evolutionMaxLevels[i]) { return i; }
			}
			return MaxEvolution - 1;
		}
	}
	
	public int CurrentEvolutionMaxLevel {
		get { return evolutionMaxLevels[Evolution]; }
	}
	
	/// <summary>
	/// Stars the rider must collect in a race before the monster can be used.
	/// </summary>
	public int CurrentEvolutionStarRequired {
		get { return GetStarRequirementAtEvolution(Evolution); }
	}
	
	/// <summary>
	/// Gems to evolve out of the current stage; null in the last stage.
	/// </summary>
	public Dictionary<Gem, int> CurrentEvolveCost {
		get { return GetEvolutionCostAtEvolution(Evolution); }
	}
	
	public float CurrentBeanProductionRate {
		get { return GetBeanProductionRatesAtLevel(Level); }
	}
	
	public int CurrentDisplayDamage {
		get { return GetDisplayDamageAtLevel(Level); }
	}
	
	/// <summary>
	/// A monster evolves when it is owned, stands at the max level of a stage that has a stage
	/// after it, and the player holds the gems of the evolution cost.
	/// </summary>
	public bool CheckCanEvolve(bool showMessage) {
		int level = Level;
		bool canEvolve = level > 0 &&
		                 level < maxLevel &&
		                 Evolution < MaxEvolution - 1 &&
		                 level == CurrentEvolutionMaxLevel &&
		                 RingShopModel.instance.CheckGemCost(CurrentEvolveCost);
		
		if(!canEvolve && showMessage) {
			string message = LocalizationModel.instance.GetLocalizedString("CANNOT_EVOLVE");
			message = GHTool.ReplaceStringInString(message, "[XXX]", LocalizationModel.instance.GetItemName(monsterID));
			NotificationModel.instance.ShowText(message, NotificationType.Error, true);
		}
		return canEvolve;
	}
	
	// Upgradables methods that need to be implemented in the subclass
	
	public override bool Upgrade() {
		return MonsterShopModel.instance.UpgradeMonster(monsterID);
	}
	
	protected override void InstantUpgradeFinished(Dictionary<string,object> iResult, object iSenderID) {
		MonsterShopModel.instance.InstantUpgradeItemFinished(iResult, iSenderID);
	}
	
	/// <summary>
	/// The instant upgrade of this monster (by its id), not of the shop.
	/// </summary>
	protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint {
		get {
			return delegate(int iDiamondCost, ServerController.ConnectionSuccessfulDelegate iSuccess, ServerController.ConnectionFailedDelegate iFailed, object iSenderID) {
				ServerController.instance.UpgradeMonsterInstant(MonsterShopModel.instance.GetMonsterUUID(monsterID), iDiamondCost, iSuccess, iFailed, iSenderID);
			};
		}
	}
	
	// MonsterInfo-specific shared methods
	
	public int GetStarRequirementAtEvolution(int evolution) {
		return evolutionStarRequirements[evolution];
	}
	
	/// <summary>
	/// The gems that take the monster out of stage iEvolution; null for the last stage.
	/// </summary>
	public Dictionary<Gem, int> GetEvolutionCostAtEvolution(int evolution) {
		if(evolution < 0 || evolution >= evolveCosts.Length) { return null; }
		return evolveCosts[evolution];
	}
	
	/// <summary>
	/// Beans (wood) per hour at a level; 0 for level 0 (not owned) or beyond maxLevel.
	/// </summary>
	public float GetBeanProductionRatesAtLevel(int level) {
		if(level > maxLevel || level <= 0) { return 0; }
		return beanProductionRates[level - 1];
	}
	
	public int GetDisplayDamageAtLevel(int level) {
		// Same curve as the weapons: -1 for level 0 (not owned) or beyond maxLevel, and level 1
		// with factor 1 gives 10 + 0.6 * 36 = 31.6, rounded to 32.
		if(level > maxLevel || level <= 0) { return -1; }
		return Mathf.RoundToInt(10 + damageDisplayFactor * .6f * Mathf.Pow(level + 5, 2));
	}
}
