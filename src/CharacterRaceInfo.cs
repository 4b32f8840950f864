/*
 * Holds one racer's loadout and stats in a single form for bots and players, so race code can read
 * speed, acceleration, weapons and hazard reduction the same way for both. Instances are turned
 * into JSON by GetCharacterRaceInfoString and rebuilt by CreateCharacterRaceInfoFromString, while
 * GetImportantString writes a smaller summary for the race report. The static bot helpers derive a
 * target level from the local player's league points. CreateBotCharacterRaceInfoByPlayerLevel then
 * rolls costume, mount, weapons, academy levels and league points around that level and copies the
 * player's positive ring bonuses. Race-specific factories for thief and campaign races change
 * names, costumes and levels on top of that result.
 */
using UnityEngine;
using System.Collections.Generic;

// An object for bots and players so they can be treated the same in the race.
public class CharacterRaceInfo
{
	public string displayName;
	public string loginName;
	/// <summary>
	/// Not a constructor parameter; bot factories set it after construction, and bots use it for
	/// their hazard reduction.
	/// </summary>
	public int playerLevel = 0;
	public int avatarID = 0;
	public int leaguePoints;
	public CharacterCustomization characterCustomization;
	public MonsterID mountID;
	public int mountEvolve = 0;
	public int mountLevel = 0;
	/// <summary>
	/// Star requirement of the mount at its evolution; bots take it from the monster shop entry at
	/// their rolled evolution.
	/// </summary>
	public int starsToUseMount = 0;
	public bool isBot = false;

	// used in the race report to overwrite an existing account with shadow data
	public bool isShadowData = false;
	public string facebookID;
	public string countryCode;
	public bool showFlag = false;

	/// <summary>
	/// One chosen weapon per weapon slot; bots fill slots by casting indexes 0 through 4 to
	/// WeaponType.
	/// </summary>
	public Dictionary<WeaponType, WeaponID> selectedWeapons;
	/// <summary>
	/// weaponLevels and academyLevels are read by direct indexing in GetWeaponLevel and
	/// GetAcademyLevel, so every type asked for must be present or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<WeaponType, int> weaponLevels;
	public Dictionary<AcademyType, int> academyLevels;
	/// <summary>
	/// May leave types out: bots store only positive ring bonuses, and GetRingsStat reads a missing
	/// type as 0.
	/// </summary>
	public Dictionary<RingStatType, float> ringStats;

	/// <summary>
	/// Leaves every field at its default; CreateCharacterRaceInfoFromString uses it and then fills
	/// the fields one by one.
	/// </summary>
	public CharacterRaceInfo()
	{
	}

	/// <summary>
	/// Stores the given dictionary references as they are; playerLevel, isShadowData and facebookID
	/// are not parameters and keep their defaults.
	/// </summary>
	public CharacterRaceInfo(string _displayName, string _loginName,
							 int _avatarID, int _leaguePoints, CharacterCustomization _characterCustomization,
	                         MonsterID _mountID, int _mountEvolve, int _mountLevel, int _starsToUseMount,
	                         bool _isBot, Dictionary<WeaponType, WeaponID> _selectedWeapons, Dictionary<WeaponType, int> _weaponLevels,
	                         Dictionary<AcademyType, int> _academyLevels, Dictionary<RingStatType, float> _ringStats,
							 string _countryCode, bool _showFlag)
	{
		displayName = _displayName;
		loginName = _loginName;
		avatarID = _avatarID;
		leaguePoints = _leaguePoints;
		characterCustomization = _characterCustomization;
		mountID = _mountID;
		mountEvolve = _mountEvolve;
		mountLevel = _mountLevel;
		starsToUseMount = _starsToUseMount;
		isBot = _isBot;
		selectedWeapons = _selectedWeapons;
		weaponLevels = _weaponLevels;
		academyLevels = _academyLevels;
		ringStats = _ringStats;
		countryCode = _countryCode;
		showFlag = _showFlag;
	}

	/// <summary>
	/// Five weapons per slot, ordered by tier; GetRandomWeaponTypeByPlayerLevel picks index 0 to 4
	/// from the tier it computes for the bot level.
	/// </summary>
	private static WeaponID[] weaponWeakProjectile = { WeaponID.Spear, WeaponID.BombBomb, WeaponID.NinjaStar, WeaponID.SlowMagic, WeaponID.Boomerang };
	private static WeaponID[] weaponStrongProjectile = { WeaponID.HomingMissile, WeaponID.GiantFireball, WeaponID.IceMagic, WeaponID.SlowGun, WeaponID.LightningDrone };
	private static WeaponID[] weaponMelee = { WeaponID.SpeedBoost, WeaponID.Chainsaw, WeaponID.TigerMagic, WeaponID.FlameThrower, WeaponID.PoisonNova };
	private static WeaponID[] weaponTrap = { WeaponID.LandMine, WeaponID.Goo, WeaponID.TimeBomb, WeaponID.SmokeScreen, WeaponID.FakeItemBox };
	private static WeaponID[] weaponSpecial = { WeaponID.TarZeppelin, WeaponID.SkullMagic, WeaponID.Lightning, WeaponID.BallAndChain, WeaponID.Polymorph };

	/// <summary>
	/// Level thresholds for tiers 0 to 4, shared by all slots; each slot adds its own start offset
	/// before comparing.
	/// </summary>
	private static int[] weaponWeakLevelReq = { 0, 1, 16, 32, 48 };

	/// <summary>
	/// Collects every field into a string-keyed map and serializes it with MiniJSON2. Customization
	/// and mount are stored as ints, and the four dictionaries are handed to the serializer as they
	/// are. CreateCharacterRaceInfoFromString reads the same keys back.
	/// </summary>
	public string GetCharacterRaceInfoString()
	{
		Dictionary<string, object> jsonDict = new Dictionary<string, object>();

		jsonDict["displayName"] = displayName;
		jsonDict["loginName"] = loginName;
		jsonDict["playerLevel"] = playerLevel;
		jsonDict["avatarID"] = avatarID;
		jsonDict["leaguePoints"] = leaguePoints;
		jsonDict["characterCustomization"] = (int) characterCustomization;

		jsonDict["mountID"] = (int) mountID;
		jsonDict["mountEvolve"] = mountEvolve;
		jsonDict["mountLevel"] = mountLevel;
		jsonDict["starsToUseMount"] = starsToUseMount;

		jsonDict["isBot"] = isBot;
		jsonDict["isShadowData"] = isShadowData;
		jsonDict["facebookID"] = facebookID;

		jsonDict["selectedWeapons"] = selectedWeapons;
		jsonDict["weaponLevels"] = weaponLevels;
		jsonDict["academyLevels"] = academyLevels;
		jsonDict["ringStats"] = ringStats;
		jsonDict["countryCode"] = countryCode;
		jsonDict["showFlag"] = showFlag;

		return (MiniJSON2.Json.Serialize(jsonDict));
	}

	/// <summary>
	/// Rebuilds an instance from GetCharacterRaceInfoString output. Scalar fields go through GHTool
	/// getters with 0, false or the getter's own fallback. The four collections are read with the
	/// dictionary indexer, so the string must contain selectedWeapons, weaponLevels, academyLevels
	/// and ringStats as objects.
	/// </summary>
	public static CharacterRaceInfo CreateCharacterRaceInfoFromString(string _characterRaceInfoString)
	{
		Dictionary<string, object> jsonDict = MiniJSON2.Json.Deserialize(_characterRaceInfoString) as Dictionary<string, object>;

		CharacterRaceInfo characterRaceInfo = new CharacterRaceInfo();

		characterRaceInfo.displayName = GHTool.GetStringFromDict("displayName", jsonDict);
		characterRaceInfo.loginName = GHTool.GetStringFromDict("loginName", jsonDict);
		characterRaceInfo.playerLevel = GHTool.GetIntFromDict("playerLevel", jsonDict, 0);
		characterRaceInfo.avatarID = GHTool.GetIntFromDict("avatarID", jsonDict, 0);
		characterRaceInfo.leaguePoints = GHTool.GetIntFromDict("leaguePoints", jsonDict, 0);
		characterRaceInfo.characterCustomization = (CharacterCustomization) GHTool.GetIntFromDict("characterCustomization", jsonDict, 0);

		characterRaceInfo.mountID = (MonsterID) GHTool.GetIntFromDict("mountID", jsonDict, 0);
		characterRaceInfo.mountEvolve = GHTool.GetIntFromDict("mountEvolve", jsonDict, 0);
		characterRaceInfo.mountLevel = GHTool.GetIntFromDict("mountLevel", jsonDict, 0);
		characterRaceInfo.starsToUseMount = GHTool.GetIntFromDict("starsToUseMount", jsonDict, 0);

		characterRaceInfo.isBot = GHTool.GetBoolFromDict("isBot", jsonDict, false);
		characterRaceInfo.isShadowData = GHTool.GetBoolFromDict("isShadowData", jsonDict, false);
		characterRaceInfo.facebookID = GHTool.GetStringFromDict("facebookID", jsonDict);
		characterRaceInfo.countryCode = GHTool.GetStringFromDict("countryCode", jsonDict);
		characterRaceInfo.showFlag = GHTool.GetBoolFromDict("showFlag", jsonDict, false);

		// Weapons
		Dictionary<string, object> tempSelectedWeapons = jsonDict["selectedWeapons"] as Dictionary<string, object>;

		characterRaceInfo.selectedWeapons = new Dictionary<WeaponType, WeaponID>();
		// JSON object keys are strings, so each key and each weapon value is turned back into an
		// enum through GHTool.GetEnum before the int casts.
		foreach(string key in tempSelectedWeapons.Keys)
		{
			object keyNumber = GHTool.GetEnum(typeof(WeaponType), key);
			object value = GHTool.GetEnum(typeof(WeaponID), tempSelectedWeapons[key].ToString());

			WeaponType weaponType = (WeaponType) ((int) keyNumber);
			WeaponID weaponID = (WeaponID) ((int) value);
			characterRaceInfo.selectedWeapons[weaponType] = weaponID;
		}

		// Weapon Levels
		Dictionary<string, object> tempWeaponLevels = jsonDict["weaponLevels"] as Dictionary<string, object>;

		characterRaceInfo.weaponLevels = new Dictionary<WeaponType, int>();
		foreach(string key in tempWeaponLevels.Keys)
		{
			object keyNumber = GHTool.GetEnum(typeof(WeaponType), key);

			WeaponType weaponType = (WeaponType) ((int) keyNumber);
			// The level is read from the same temporary map by the original string key.
			int weaponLevel = GHTool.GetIntFromDict(key, tempWeaponLevels, 0);
			characterRaceInfo.weaponLevels[weaponType] = weaponLevel;
		}

		// Academy Levels
		Dictionary<string, object> tempAcademyLevels = jsonDict["academyLevels"] as Dictionary<string, object>;

		characterRaceInfo.academyLevels = new Dictionary<AcademyType, int>();
		foreach(string key in tempAcademyLevels.Keys)
		{
			object keyNumber = GHTool.GetEnum(typeof(AcademyType), key);

			AcademyType academyType = (AcademyType) ((int) keyNumber);
			int academyLevel = GHTool.GetIntFromDict(key, tempAcademyLevels, 0);
			characterRaceInfo.academyLevels[academyType] = academyLevel;
		}

		// Ring Stats
		Dictionary<string, object> tempRingStats = jsonDict["ringStats"] as Dictionary<string, object>;

		characterRaceInfo.ringStats = new Dictionary<RingStatType, float>();
		foreach(string key in tempRingStats.Keys)
		{
			object keyNumber = GHTool.GetEnum(typeof(RingStatType), key);

			RingStatType ringStatType = (RingStatType) ((int) keyNumber);
			float ringStatValue = GHTool.GetFloatFromDict(key, tempRingStats);
			characterRaceInfo.ringStats[ringStatType] = ringStatValue;
		}

		return characterRaceInfo;
	}

	/// <summary>
	/// Direct indexer lookup, so it throws if the academy type was never set; bots built by
	/// CreateBotCharacterRaceInfoByPlayerLevel have every academy type below
	/// GHConst.ACADEMY_TYPE_COUNT.
	/// </summary>
	public int GetAcademyLevel(AcademyType iAcademyType)
	{
		return academyLevels[iAcademyType];
	}
	
	/// <summary>
	/// Same direct lookup as GetAcademyLevel; bots carry levels for the weapon types cast from 0
	/// through 4.
	/// </summary>
	public int GetWeaponLevel(WeaponType iWeaponType)
	{
		return weaponLevels[iWeaponType];
	}

	/// <summary>
	/// Returns 0 for an absent ring stat, so callers can add it to 1 and get a neutral multiplier.
	/// </summary>
	public float GetRingsStat(RingStatType iRingStatType)
	{
		float result = 0;
		if( ringStats.ContainsKey(iRingStatType) )
		{
			result = ringStats[iRingStatType];
		}

		return result;
	}

	/// <summary>
	/// Returns the same JSON as GetCharacterRaceInfoString, so logging an instance prints its full
	/// serialized form.
	/// </summary>
	public override string ToString()
	{
		return GetCharacterRaceInfoString();
	}
	
	/// <summary>
	/// Unlike GetCharacterRaceInfoString, the map holds only strings. Numbers are joined with
	/// string.Empty and each collection is serialized separately, so the collections appear as JSON
	/// text nested inside string values. The mount is written by enum name under monster keys.
	/// </summary>
	public string GetImportantString()
	{
		// only important features goes into the race report
		Dictionary<string, string> jsonDict = new Dictionary<string, string>();
		
		jsonDict["displayName"] = displayName;
		jsonDict["playerLevel"] = playerLevel + string.Empty;
		jsonDict["weaponLevels"] = MiniJSON2.Json.Serialize(weaponLevels);
		jsonDict["academyLevels"] = MiniJSON2.Json.Serialize(academyLevels);
		
		jsonDict["monster"] = mountID.ToString();
		jsonDict["monsterEvolve"] = mountEvolve + string.Empty;
		jsonDict["monsterLevel"] = mountLevel + string.Empty;
		
		jsonDict["leaguePoints"] = leaguePoints + string.Empty;
		jsonDict["selectedWeapons"] = MiniJSON2.Json.Serialize(selectedWeapons);
		jsonDict["ringStats"] = MiniJSON2.Json.Serialize(ringStats);
		
		return (MiniJSON2.Json.Serialize(jsonDict));
	}

	/// <summary>
	/// Academy level scaled by the ring bonus: a TopSpeed academy level of 10 and a ring stat of
	/// 0.2 give 10 times 1.2 = 12.
	/// </summary>
	public float GetTopSpeed()
	{
		float result = GetAcademyLevel(AcademyType.TopSpeed) * (1 + GetRingsStat(RingStatType.TopSpeed));
		return result;
	}

	/// <summary>
	/// Same formula as GetTopSpeed, applied to acceleration; a missing ring stat leaves the academy
	/// level unchanged.
	/// </summary>
	public float GetAceleration()
	{
		return GetAcademyLevel(AcademyType.Acceleration) * (1 + GetRingsStat(RingStatType.Acceleration));
	}

	/// <summary>
	/// Players always get 1. Bots lose 0.0133 per player level, clamped between 0 and
	/// ServerVarsModel.maxBotHazardReduction: a level 30 bot gets 1 - 0.399 = 0.601 when the cap is
	/// at least 0.399.
	/// </summary>
	public float GetHazardReductionMult()
	{
		float result = 1;
		if( isBot )
		{
			float deductionByLevel = playerLevel * 0.0133f;
			if(deductionByLevel > ServerVarsModel.maxBotHazardReduction)
				deductionByLevel = ServerVarsModel.maxBotHazardReduction;
			else if(deductionByLevel < 0)
				deductionByLevel = 0;
			
			result = 1 - deductionByLevel;
		}
		return result;
	}

	// bots only

	public static MonsterID GetRandomMonsterTypeByPlayerLevel(int iLevel)
	{
		// Mount IDs run from 1 up to a third of the level, capped at 15. Unity's int Random.Range
		// excludes the upper bound, hence max+1. Below level 3 the range is (1,1), which returns
		// 1. At level 30 the pick is from 1 to 10.
		int max = iLevel / 3;
	   	if(max > 15)
			max = 15;

		max = UnityEngine.Random.Range(1, max+1);

		return (MonsterID) max;
	}

	/// <summary>
	/// Later level bands overwrite earlier rolls. Above 40 the result is at least 2, and above 50
	/// it is 3 with an 80 percent chance. Between 31 and 40 a 90 percent roll gives 2, and within
	/// that roll a 20 percent roll gives 3; otherwise the lower bands' rolls stand.
	/// </summary>
	public static int GetRandomMonsterEvolveByPlayerLevel(int iLevel)
	{
		int evolve = 1;
	   	if(iLevel > 10)
		{
			if(UnityEngine.Random.value>0.90f)
				evolve = 2;
		}
		if(iLevel > 20)
		{
			if(UnityEngine.Random.value>0.60f)
				evolve = 2;
		}
	   	if(iLevel > 30)
		{
			if(UnityEngine.Random.value>0.10f)
			{
				evolve=2;
				if(UnityEngine.Random.value>0.80f)
					evolve=3;
			}
		}
	   	if(iLevel > 40)
		{
			evolve=2;
			if(UnityEngine.Random.value>0.80f)
				evolve=3;
		}
	   	if(iLevel > 50)
		{
			evolve=2;
			if(UnityEngine.Random.value>0.20f)
				evolve=3;
		}

		return evolve;
	}
	
	/// <summary>
	/// Base is a third of the level plus a server offset. Random.Range(-1, 2) adds -1, 0 or 1, and
	/// the value is then clamped to 1..20. At level 30 with an offset of 2 the result is 11, 12 or
	/// 13. Also used for bot academy levels and mount level.
	/// </summary>
	public static int GetRandomWeaponLevelByPlayerLevel(int iLevel)
	{
		int weaponLevel = (iLevel/3) + ServerVarsModel.botWeaponLevelOffset; // more fair to level 100
		weaponLevel += Random.Range(-1, 2);
		if(weaponLevel < 1)
			weaponLevel = 1;
		if(weaponLevel > 20)
			weaponLevel = 20;

		return weaponLevel;
	}

	/// <summary>
	/// Finds the highest tier whose threshold (weaponWeakLevelReq plus the slot's offset) the level
	/// has reached, then returns that tier's weapon from the slot's array; a slot type that matches
	/// no branch returns Spear.
	/// </summary>
	public static WeaponID GetRandomWeaponTypeByPlayerLevel(WeaponType iWeaponType, int iLevel)
	{
		WeaponID weaponID = WeaponID.Spear;

		int newLevel = 0;
		int startOffset = 0;
			
		if(iWeaponType == WeaponType.WeakProjectile)
		{
		}
		else if(iWeaponType == WeaponType.StrongProjectile)
		{
			startOffset = 3;
		}
		else if(iWeaponType == WeaponType.MeleeBoost)
		{
			startOffset = 6;
		}
		else if(iWeaponType == WeaponType.Trap)
		{
			startOffset = 9;
		}
		else if(iWeaponType == WeaponType.Special)
		{
			startOffset = 12;
		}
	
		// The first threshold above the level ends the loop with the previous tier; if no
		// threshold is above, tier 4 stands. A StrongProjectile bot at level 20 sees thresholds 3,
		// 4, 19, 35, 51, stops at 35 and gets tier 2, IceMagic. A level below the first threshold
		// yields -1, which is clamped to 0 below.
		for(int i=0;i<weaponWeakLevelReq.Length;i++)
		{
			if(iLevel < (weaponWeakLevelReq[i]+startOffset))
			{
				newLevel = i-1;
				break;
			}
			else
			{
				newLevel = 4;
			}
		}
		
		if(newLevel<0)
			newLevel=0;
		else if(newLevel>4)
			newLevel=4;
		
		if(iWeaponType == WeaponType.WeakProjectile)
		{
			weaponID = weaponWeakProjectile[newLevel];
		}
		else if(iWeaponType == WeaponType.StrongProjectile)
		{
			weaponID = weaponStrongProjectile[newLevel];
		}
		else if(iWeaponType == WeaponType.MeleeBoost)
		{
			weaponID = weaponMelee[newLevel];
		}
		else if(iWeaponType == WeaponType.Trap)
		{
			weaponID = weaponTrap[newLevel];
		}
		else if(iWeaponType == WeaponType.Special)
		{
			weaponID = weaponSpecial[newLevel];
		}

		return weaponID;
	}
	
	/// <summary>
	/// Bots aim at the level expected for the local player's league points. In thief races the bot
	/// is rebuilt: the first bot above that level and the rest below it, and the rebuilt bot
	/// replaces the first result.
	/// </summary>
	public static CharacterRaceInfo CreateBotCharacterRaceInfo(RaceType iRaceType, int iIndex)
	{
		int level = CharacterRaceInfo.GetExpectedPlayerLevelByLeaguePoints(PlayerModel.instance.leaguePoints);
		CharacterRaceInfo result = CharacterRaceInfo.CreateBotCharacterRaceInfoByPlayerLevel(iRaceType, level);

		if(iRaceType == RaceType.Dungeon)
		{
			result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Minion");
		}
		else if(iRaceType == RaceType.Thief)
		{
			bool isLordRemus = false;
			if(iIndex==0)
			{
				// The offset already includes ServerVarsModel.botMainThiefMinLevel, so the Lord
				// Remus check compares the full returned value with 4.
				int thiefLevel = GetThiefLevelOffsetByRewardPercentage();
				level += thiefLevel;

				if(thiefLevel >= 4 && PlayerModel.instance.leaguePoints >= 1500)
					isLordRemus = true;
			}
			else
			{
				level -= ServerVarsModel.botThiefLevelReduction;
			}

			result = CharacterRaceInfo.CreateBotCharacterRaceInfoByPlayerLevel(iRaceType, level);

			if(isLordRemus)
			{
				result.characterCustomization = CharacterCustomization.LordRemusCostume1;
				result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_LordRemus");
				result.mountID = MonsterID.Sabertooth;
				result.avatarID = 12;
			}
			else
			{
				// Index 0 becomes Thief1, index 1 becomes Thief2, and so on.
				result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Thief") + (iIndex+1);
				result.characterCustomization = CharacterCustomization.ThiefCostume1;
				result.avatarID = 11;
			}
		}
	
		return result;
	}

	
	/// <summary>
	/// Starts from a standard campaign bot at the player's expected level and restyles it per
	/// stage; stages other than 0 and the two boss stages keep the random bot as built.
	/// </summary>
	public static CharacterRaceInfo CreateCampaignBotCharacterRaceInfo(int iStageID, int iIndex)
	{	
		int level = CharacterRaceInfo.GetExpectedPlayerLevelByLeaguePoints(PlayerModel.instance.leaguePoints);
		CharacterRaceInfo result = CharacterRaceInfo.CreateBotCharacterRaceInfoByPlayerLevel(RaceType.Campaign, level);

		if(iStageID == 0)
		{
			CharacterCustomization costume = CharacterCustomization.CliffCostume1;
			if(iIndex == 1)
				costume = CharacterCustomization.BruteCostume1;
			else if(iIndex == 2)
				costume = CharacterCustomization.PrincessCostume1;

			// Swaps in another costume so that no opponent wears the player's current costume.
			if(costume == PlayerCustomizationModel.instance.currentCharacterCustomization)
				costume = CharacterCustomization.SpennyCostume1;
			
			result.characterCustomization = costume;
		}
		else if(iStageID == NarratorModel.Boss1Stage)
		{
			// Every index in the first boss stage gets the same thief costume; only the name
			// changes with the index.
			if(iIndex == 0)			result.characterCustomization = CharacterCustomization.ThiefCostume1;
			else if(iIndex == 1)	result.characterCustomization = CharacterCustomization.ThiefCostume1;
			else if(iIndex == 2)	result.characterCustomization = CharacterCustomization.ThiefCostume1;
			
			result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Thief") + (iIndex+1);
		}
		else if(iStageID == NarratorModel.Boss2Stage)
		{
			if(iIndex == 0)
			{
				// Lord Remus
				result = CharacterRaceInfo.CreateBotCharacterRaceInfoByPlayerLevel(RaceType.Campaign, ServerVarsModel.lordRemusLevel);
				// Lord Remus is rebuilt at a fixed server level instead of the player-based one,
				// then given the Sabertooth mount and avatar 12.
				result.characterCustomization = CharacterCustomization.LordRemusCostume1;
				result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_LordRemus");
				result.mountID = MonsterID.Sabertooth;
				result.avatarID = 12;
			}
			else if(iIndex == 1)	
			{
				result.characterCustomization = CharacterCustomization.ThiefCostume1;
				result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Thief") + "1";
				result.avatarID = 11;
			}
			else if(iIndex == 2)
			{
				result.characterCustomization = CharacterCustomization.ThiefCostume1;
				result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Thief") + "2";
				result.avatarID = 11;
			}
		}
		
		return result;
	}

	
	/// <summary>
	/// Starts at ServerVarsModel.botMainThiefMinLevel and adds 0 to 5, depending on how large the
	/// current thief's reward is compared with the player's capacity. Without a thief ID in the
	/// race settings, or with an unknown thief, the base is returned.
	/// </summary>
	public static int GetThiefLevelOffsetByRewardPercentage()
	{
		int result = ServerVarsModel.botMainThiefMinLevel;
		
		if( GameController.currentRaceSettings != null &&
		    GameController.currentRaceSettings.parameters != null &&
		    GameController.currentRaceSettings.parameters.ContainsKey(RaceSettingsParams.thiefID))
		{
			string thiefID = (string) GameController.currentRaceSettings.parameters[RaceSettingsParams.thiefID];
			if(ThiefModel.allThieves.ContainsKey(thiefID))
			{
				Currency thiefReward = new Currency(ThiefModel.allThieves[thiefID].goldReward, ThiefModel.allThieves[thiefID].beanReward, 0, 0);
				
				float goldReward = (float) ThiefModel.allThieves[thiefID].goldReward / (float) GoldVaultModel.instance.CurrentGoldCapacity;
				float beanReward = (float) ThiefModel.allThieves[thiefID].beanReward / (float) MonsterShopModel.instance.CurrentBeanCapacity;
				// Uses the larger of the gold and bean shares: a 300 gold reward against 1000 gold
				// capacity is 0.30, which falls in the 0.25 to 0.40 band and adds 2.
				float greaterRewardPercentage = goldReward;
				if(beanReward > greaterRewardPercentage)
					greaterRewardPercentage = beanReward;
				
				if(greaterRewardPercentage < 0.10f)			result = result + 0;
				else if(greaterRewardPercentage < 0.25f)	result = result + 1;
				else if(greaterRewardPercentage < 0.40f)	result = result + 2;
				else if(greaterRewardPercentage < 0.55f)	result = result + 3;
				else if(greaterRewardPercentage < 0.70f)	result = result + 4;
				else										result = result + 5; // add a lot to avoid cheat
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Builds a full bot around one level: a random costume, mount and evolution, a weapon and
	/// level per slot, random academy levels and the local player's own ring bonuses. The mount
	/// level comes from one more call to GetRandomWeaponLevelByPlayerLevel. The star requirement
	/// comes from the monster shop entry at the rolled evolution.
	/// </summary>
	public static CharacterRaceInfo CreateBotCharacterRaceInfoByPlayerLevel(RaceType iRaceType, int _iLevel)
	{
		string name = RoomController.instance.GetNextBotName().ToString();
		
		int level = _iLevel;

		// randomize costume
		CharacterCustomization costume = GHConst.botCostumes[UnityEngine.Random.Range(0, GHConst.botCostumes.Length)];

		// randomize monster
		MonsterID monsterType = GetRandomMonsterTypeByPlayerLevel(level);
		int monsterEvolve = GetRandomMonsterEvolveByPlayerLevel(level);

		// randomize weapons
		Dictionary<WeaponType, WeaponID> weapons= new Dictionary<WeaponType, WeaponID>();
		Dictionary<WeaponType, int> weaponLevels= new Dictionary<WeaponType, int>();
		
		for(int i=0;i<=4;i++)
		{
			weapons[(WeaponType)i] = GetRandomWeaponTypeByPlayerLevel((WeaponType)i, level);
			weaponLevels[(WeaponType)i] = GetRandomWeaponLevelByPlayerLevel(level);
		}

		// randomize academy true levels
		Dictionary<AcademyType, int> academy = new Dictionary<AcademyType, int>();
		
		for(int i=0;i<GHConst.ACADEMY_TYPE_COUNT;++i)
		{
			AcademyType type = (AcademyType)i;
			
			academy[type] = GetRandomWeaponLevelByPlayerLevel(level);
		}
		
		// randomize ring stats
		Dictionary<RingStatType, float> ringStats = new Dictionary<RingStatType, float>();
		for(int i=0;i<GHConst.RING_STATS_COUNT;++i)
		{
			RingStatType ringType = (RingStatType) i;
			
			float ringValue = PlayerModel.instance.GetRingBonus(ringType);
			// Only positive bonuses are stored; GetRingsStat turns missing types into 0.
			if(ringValue> 0) ringStats[ringType] = ringValue;
		}
		// Int Random.Range excludes 9, so avatars are 1 to 8.
		int avatarID = Random.Range(1, 9);
		int leaguePoints = PlayerModel.instance.leaguePoints;

		// Below 1500 points, the bot's points are the player's rounded down to tens plus 0 to 8,
		// so 1234 becomes 1230 to 1238. From 1500 up, they are the player's points plus -30 to 29.
		if(PlayerModel.instance.leaguePoints < 1500)
		{
			leaguePoints = leaguePoints/10*10;
			leaguePoints += Random.Range(0, 9);
		}
		else
		{
			leaguePoints += Random.Range(-30, 30);
		}

		// loginName is the lowercased bot name, and bots get no country code and no flag.
		CharacterRaceInfo result = new CharacterRaceInfo(name, name.ToLower(), avatarID, leaguePoints, costume, monsterType, monsterEvolve, CharacterRaceInfo.GetRandomWeaponLevelByPlayerLevel(level), 
		                                                 (int)MonsterShopModel.instance.GetMonsterInfo(monsterType).GetStarRequirementAtEvolution(monsterEvolve), true, 
		                                                 weapons, weaponLevels, academy, ringStats, string.Empty, false);
		// playerLevel is not a constructor parameter, so it is set here.
		result.playerLevel = level;

		return result;
	}
	
	/// <summary>
	/// Two linear bands, truncated to int: 750 points give 750/75 + 4.5 = 14.5, so 14; 1900 points
	/// give 1900/190 + 16 = 26.
	/// </summary>
	public static int GetExpectedPlayerLevelByLeaguePoints(int iPoints)
	{
		int result = 0;
		if(iPoints<1500)
		{
			result = (int) (iPoints/75f + 4.5f);
		}
		else
		{
			result = (int) (iPoints/190f + 16);
		}
		
		return result;
	}
}
