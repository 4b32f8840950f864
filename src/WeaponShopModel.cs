/*
 * Keeps the client's record of weapons and drives weapon purchase, upgrade and equip requests to
 * the server. InitializeAllItemInfo builds one WeaponInfo per row of a delimited table, then
 * merges JSON stat data into those same objects. SyncWeaponLevels fills levels and UUIDs from
 * server state and can start the inherited upgrade timer (BusyEndTime, upgradingWeapon,
 * UpdateTimer). Each action sends a request and changes local state only in its success callback,
 * which learns the weapon from the sender object passed through the request. Every weapon success
 * callback then invokes weaponIDUpdateDelegate so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class WeaponShopModel : UpgradableBuildings {
	
	//==========================Singleton==================
	public static WeaponShopModel instance;
	/// <summary>
	/// Level per weapon. Every parsed weapon starts at 0 on load; server sync and the upgrade and
	/// purchase callbacks overwrite it.
	/// </summary>
	private Dictionary<WeaponID, int> weaponLevels = new Dictionary<WeaponID, int>();
	/// <summary>
	/// Server UUID per weapon. Entries exist only for weapons reported by SyncWeaponLevels or
	/// returned by a purchase. Upgrade, complete and equip requests look the weapon up here by key.
	/// </summary>
	private Dictionary<WeaponID, string> weaponUUIDs = new Dictionary<WeaponID, string>();
	/// <summary>
	/// At most one equipped weapon per WeaponType. It is written only after the server confirms an
	/// equip, or by SyncSelectWeaponFromUUID.
	/// </summary>
	private Dictionary<WeaponType, WeaponID> selectedWeapons = new Dictionary<WeaponType, WeaponID>();
	private Dictionary<WeaponID, WeaponInfo> weaponList = new Dictionary<WeaponID, WeaponInfo>();
	
	/// <summary>
	/// Weapon IDs in table row order, filled alongside weaponList during initialization.
	/// </summary>
	public List<WeaponID> allWeaponIDs = new List<WeaponID>();
	//======================================================
	
	public System.Action weaponIDUpdateDelegate;
	
	/// <summary>
	/// Weapon whose timed upgrade is running. UpgradeItemFinished resets it to WeaponID.None.
	/// </summary>
	public WeaponID upgradingWeapon{get; private set;}
	/// <summary>
	/// The base class tracks the upgrading item as an int, so the enum value is cast here.
	/// </summary>
	protected override int UpgradingItem{
        get {return (int)upgradingWeapon;}
    } 
	
	protected override string UpgradingItemName {
        get {return LocalizationModel.instance.GetItemName(upgradingWeapon);}
    } 
	protected override string NoneLocalizedItemName {
        get {return upgradingWeapon.ToString();}
    } 
	
	/// <summary>
	/// The speed-up and instant endpoints are the weapon-shop variants of the server calls the base
	/// class invokes.
	/// </summary>
	protected override ServerController.ServerCallDelegate SpeedUpServerEndpoint {
        get {return ServerController.instance.SpeedUpWeaponShop;}
    } 
	protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint {
        get {return ServerController.instance.UpgradeWeaponShopInstant;}
    } 
	
	
	/// <summary>
	/// Becomes true only after SyncWeaponLevels has processed a non-null list.
	/// </summary>
	private bool weaponSynced;
	public bool WeaponSynced { get { return weaponSynced; } }
	
	
	
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	/// <summary>
	/// Runs two passes: the delimited table creates each WeaponInfo and registers its ID, then the
	/// JSON file adds stats to already created entries only.
	/// </summary>
	protected override void InitializeAllItemInfo()
	{
        string weaponInfoPath = "Documents/WeaponShopInfo";
        // Every table row has a fixed layout for 20 stars: ID, type, display name, display factor,
        // 20 star bonuses, 40 gold/bean cost cells, 20 durations, 20 unlock levels, 20 XP rewards.
        // That makes 124 cells, and a shorter row throws when indexed.
        int starLevel = 20;
        string fileText = FileModel.instance.LoadTextResource(weaponInfoPath);
        if(fileText==null)
        {
            UnityEngine.Debug.LogError("Can't load WeaponShopInfo.txt");
        }

        // Rows are split on '\n' only. A trailing '\r' stays in the last cell, which the numeric
        // parsers accept as trailing white space.
        string[] rows = fileText.Split('\n');
        foreach(string row in rows)
        {
            if (row.Trim() == string.Empty) continue;
            string[] columns = GHTool.ParseRow(row);
            
            //Just a string to store the string from file
            string s;
            
            int columnCounter = 0;

            // A row whose first cell is blank is skipped as well as a fully blank row.
            if(columns[0].Trim() == string.Empty) continue;

            // 0: weaponID
            s = columns[columnCounter].Trim();
            // GetEnum yields null for a name not in the enum. The row is then logged and dropped.
            object o = GHTool.GetEnum(typeof(WeaponID), s);
            if(o==null)
            {
                UnityEngine.Debug.LogError(s + " is not found in WeaponID Enum");
                continue;
            } 
            WeaponID weaponID = (WeaponID)(int)o;
            columnCounter++;

            // 1: weapon type
            s = columns[columnCounter].Trim();
            o = GHTool.GetEnum(typeof(WeaponType), s);
            if(o==null)
            {
                UnityEngine.Debug.LogError(s + " is not found in WeaponType Enum");
                continue;
            }
            WeaponType weaponType = (WeaponType)(int)o;
            columnCounter++;
            
            // 2: weaponDisplayName (not used)
            columnCounter++;
            
            // 3: DamageDisplayFactor 
            float weaponDisplayFactor = 0;
            // Invariant culture with AllowThousands means "1,234.5" reads as 1234.5 whatever the
            // device locale.
            if(!float.TryParse(columns[columnCounter], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out weaponDisplayFactor))
            {
                UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at DamageDisplayFactor");
                continue;
            } 
            columnCounter++;
            
            // 4: WeaponStarBonuses
            float[] starBonusMultipliers = new float[starLevel];
            // In these per-star loops, continue only moves to the next star. A cell that fails to
            // parse is logged, keeps TryParse's failure value 0, and the row is still added.
            for(int i=0;i<starLevel;i++)
            {
                if(!float.TryParse(columns[i+columnCounter], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out starBonusMultipliers[i]))
                {
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at WeaponStarBonuses" + i);
                    continue;
                } 
            }
            columnCounter += starLevel;
            
            Currency[] upgradeCosts = new Currency[starLevel];
            // i walks the 40 cost cells two at a time, reading a gold and a bean cell per star.
            // For example, i=6 reads cells +6 and +7 into upgradeCosts[3]. A failed pair leaves
            // that slot null.
            for(int i=0;i<starLevel*2;i+=2)
            {
                int gold;
                if(!int.TryParse(columns[i+columnCounter], out gold))
                {	
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at upgradeCostsGold" + i);       
                    continue;
                } 

                int bean;
                if(!int.TryParse(columns[i+columnCounter+1], out bean))                
                {
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at upgradeCostsBean" + i);
                    continue;
                } 
               
                // Only the first two currency components are set for these costs. The
                // instant-upgrade path charges diamonds through the fourth.
                upgradeCosts[i/2] = new Currency(gold, bean, 0, 0);
            }
            columnCounter += starLevel*2;


            float[] upgradeDurations = new float[starLevel];
            for(int i=0;i<starLevel;i++)
            {
                if(!float.TryParse(columns[i+columnCounter], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out upgradeDurations[i]))
                {
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at upgradeDurations" + i);        
                    continue;
                } 
            }
            columnCounter += starLevel;
            
            int[] upgradeUnlockLevels = new int[starLevel];
            for(int i=0;i<starLevel;i++)
            {
                if(!int.TryParse(columns[i+columnCounter], out upgradeUnlockLevels[i]))
                {
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at upgradeUnlockLevels" + i);                     
                    continue;
                } 
            }
            columnCounter += starLevel;

            int[] upgradeXPRewards = new int[starLevel];
            for(int i=0;i<starLevel;i++)
            {
                if(!int.TryParse(columns[i+columnCounter], out upgradeXPRewards[i]))
                {
                    UnityEngine.Debug.LogError(weaponID.ToString() + " parsing failed at upgradeXPRewards" + i);                                 
                    continue;
                } 
            }
            columnCounter += starLevel;

            
            
            
            
            
            WeaponInfo aWeaponInfo = new WeaponInfo(weaponID,weaponType,starLevel,
                                        weaponDisplayFactor,starBonusMultipliers,upgradeCosts,
                                        upgradeDurations, upgradeUnlockLevels,
                                        upgradeXPRewards
                                        );	
            // Dictionary.Add throws on a duplicate key, so a weapon ID repeated in the table stops
            // initialization.
            weaponList.Add(weaponID, aWeaponInfo);
            allWeaponIDs.Add(weaponID);
            weaponLevels[weaponID] = 0;
        }


		// This file is JSON keyed by the numeric WeaponID. Each value is itself a JSON string, and
		// its weaponInfo field is a further nested JSON string, so decoding happens three times.
		string weaponDataPath = "Documents/WeaponInfo";
		fileText = FileModel.instance.LoadTextResource(weaponDataPath);
		if(fileText==null)
		{
			UnityEngine.Debug.LogError("Can't load WeaponInfo.txt");
		}

		Dictionary<string,object> weaponDataDict = MiniJSON2.Json.Deserialize (fileText) as Dictionary<string,object>;
		foreach(KeyValuePair<string,object> kv in weaponDataDict)
		{
			WeaponID thisID = (WeaponID)Convert.ToInt32(kv.Key);
			Dictionary<string,object> weaponEntryDict = MiniJSON2.Json.Deserialize((string)kv.Value) as Dictionary<string,object>;
			
			Dictionary<string,object> weaponInfoDict = MiniJSON2.Json.Deserialize((string)weaponEntryDict[WeaponStatType.weaponInfo.ToString()]) as Dictionary<string,object>;
			// numberToCreateByLevel goes to InitializeFromWeaponInfo as its own int array and is
			// the one key left out of statDict.
			int[] numberFromLevel = (weaponEntryDict[WeaponStatType.numberToCreateByLevel.ToString()] as List<object>).ConvertAll(i=>Convert.ToInt32(i)).ToArray();
			Dictionary<string,object> statDict = new Dictionary<string, object>();
			// statDict merges the entry's fields, including the still-encoded weaponInfo string,
			// with the fields decoded from weaponInfo. A key present in both throws from Add.
			foreach(KeyValuePair<string,object> kv2 in weaponEntryDict)
			{
				if(kv2.Key!= WeaponStatType.numberToCreateByLevel.ToString())
				{
					statDict.Add(kv2.Key,kv2.Value);
				}
			}
			
			foreach(KeyValuePair<string,object> kv2 in weaponInfoDict)
			{
				statDict.Add(kv2.Key,kv2.Value);
			}
			
			// IDs found only in the JSON are warned about and ignored, because stats can attach
			// only to table-created entries.
			if(weaponList.ContainsKey(thisID))
			{
				weaponList[thisID].InitializeFromWeaponInfo(numberFromLevel,statDict);
			}
			else
			{
				UnityEngine.Debug.LogWarning(thisID + " is not loaded from WeaponShopInfo.txt and WeaponInfo.txt is therfore not loaded");
			}
		}
		
	}
	
	
	/// <summary>
	/// Each element is a dictionary with "type" (numeric WeaponID), "level", "id" (UUID) and an
	/// optional "upgraded_at" end time.
	/// </summary>
	public void SyncWeaponLevels(List<object> weaponStates)
	{
		
		if(weaponStates == null)
			return;
		
        foreach(object o in weaponStates)
        {
			Dictionary<string, object> weaponState = (Dictionary<string, object>)o;

            WeaponID targetWeaponID = (WeaponID)(int.Parse(weaponState["type"].ToString()));
			
			int level = int.Parse(weaponState["level"].ToString());
			string thisUUID = weaponState["id"].ToString();
				
			weaponLevels[targetWeaponID] = level;
			weaponUUIDs[targetWeaponID] = thisUUID;
			
			// Only an end time later than the current BusyEndTime claims the timer. Across several
			// entries the latest one wins. For example, with BusyEndTime at 12:00, entries ending
			// 12:30 then 12:10 leave 12:30 and the first weapon as upgradingWeapon.
			if(weaponState.ContainsKey("upgraded_at") && weaponState["upgraded_at"]!=null)
			{
				DateTime potentialBusyEndTime = DateTime.Parse(weaponState["upgraded_at"].ToString());
				if(potentialBusyEndTime > BusyEndTime)
				{
					BusyEndTime = potentialBusyEndTime;
					upgradingWeapon = targetWeaponID;
					UpdateTimer();
				}
			}

        }
        
        weaponSynced = true;
        
        if(weaponIDUpdateDelegate!=null)
        {
            weaponIDUpdateDelegate();
        }
    }
	
    public void SyncSelectWeaponFromUUID(string UUID)
    {
        // A result of WeaponID.None is treated as no match. The selection changes only locally,
        // with no server call and no delegate.
        WeaponID targetWeaponID = GHTool.FindKeyByValue<WeaponID, string>(weaponUUIDs, UUID);
        if(targetWeaponID == WeaponID.None)
        {
            UnityEngine.Debug.LogError("Weapon UUID not in dictionary!!");
            return;
        }
        selectedWeapons[GetWeaponInfo(targetWeaponID).weaponType] = targetWeaponID;
    }
	
	/// <summary>
	/// Unknown IDs log an error and return null. Callers such as GetWeaponType and UpgradeWeapon
	/// use the result without a null check.
	/// </summary>
	public WeaponInfo GetWeaponInfo(WeaponID weaponID)
	{
		if(weaponList.ContainsKey(weaponID))
		{
			return weaponList[weaponID];
		}
		else
		{
			UnityEngine.Debug.LogError("No weapon info found for given ID: " + weaponID);
			return null;
		}
	}

	/// <summary>
	/// An unknown ID logs an error and returns 0, the same value as an unbought weapon.
	/// </summary>
	public int GetWeaponLevel(WeaponID weaponID)
	{
		if(weaponLevels.ContainsKey(weaponID))
		{
			return weaponLevels[weaponID];
		}
		else
		{
			UnityEngine.Debug.LogError("No weapon level found for given ID: " + weaponID);
			return 0;
		}
	}
	
	public WeaponType GetWeaponType(WeaponID weaponID)
	{
		return GetWeaponInfo(weaponID).weaponType;
	}
	
	public string GetWeaponUUID(WeaponID weaponID)
	{
		if(weaponUUIDs.ContainsKey(weaponID))
		{
			return weaponUUIDs[weaponID];
		}
		else
		{
			UnityEngine.Debug.LogError("No UUID found for given ID: " + weaponID);
			return null;
		}
	}
	
	/// <summary>
	/// WeaponID.None is never reported as selected, whatever selectedWeapons holds.
	/// </summary>
	public bool IsWeaponSelected(WeaponID checkWeapon)
	{
		if(checkWeapon == WeaponID.None) return false;
		
		return selectedWeapons.ContainsValue(checkWeapon);
	}
    
    public WeaponID GetSelectedWeapon(WeaponType weapontype)
    {
        if(selectedWeapons.ContainsKey(weapontype))
            return selectedWeapons[weapontype];
        else
            return WeaponID.None;
    }
	
	public List<WeaponID> GetAllSelectedWeapons()
	{
		return selectedWeapons.Values.ToList();	
	}
	
	/// <summary>
	/// CheckCanUpgrade returns 0 when the weapon may advance. A level-0 weapon is bought, and any
	/// other is upgraded by its UUID. True means the request was sent, not that it succeeded.
	/// </summary>
	public bool UpgradeWeapon(WeaponID weaponID)
	{
		UnityEngine.Debug.Log("Upgrading" + weaponID);
		WeaponInfo weapon = GetWeaponInfo(weaponID);
		
		int cantUpgrade = weapon.CheckCanUpgrade(true);
				
		if(cantUpgrade == 0)
		{
            if(weapon.Level == 0)
            {
                ServerController.instance.BuyWeapon(weaponID, BuyWeaponSuccessful, null, weaponID);
            }
            else
            {
                ServerController.instance.UpgradeWeapon(weaponUUIDs[weaponID], UpgradeWeaponSuccessful, null, weaponID);
            }
			return true;
		}

		return false;
	}
    
    /// <summary>
    /// Charges the cost and grants the XP for the level-0 step, sets the level to BaseLevel, and
    /// stores the new UUID. Equipping comes last because SelectWeapon refuses a weapon with no
    /// UUID.
    /// </summary>
    public void BuyWeaponSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        WeaponID weaponID = (WeaponID)(int)iSenderID;
        string newWeaponUUID = (string)iResult["weapon_id"];
        WeaponInfo weaponInfo = GetWeaponInfo(weaponID);
        
        AnalyticsModel.instance.LogItemPurchase(weaponInfo,weaponInfo.CurrentUpgradeCost,PurchaseType.Purchase);

        PlayerModel.instance.ChargeCurrency(weaponInfo.CurrentUpgradeCost);
        PlayerModel.instance.AddXP(weaponInfo.CurrentUpgradeXPReward);

        weaponList[weaponID] = weaponInfo;
        weaponLevels[weaponID] = weaponInfo.BaseLevel;
        
        weaponUUIDs[weaponID] = newWeaponUUID;
        

        if(weaponIDUpdateDelegate!=null)
        {
            weaponIDUpdateDelegate();
        }
        
        string notificationText = LocalizationModel.GetBoughtWeaponText(LocalizationModel.instance.GetItemName(weaponID));
        NotificationModel.instance.ShowText(notificationText, NotificationType.Normal);

        SelectWeapon(weaponID);
        
        UnityEngine.Debug.Log("Purchased weapon " + weaponID);
    }
	
	/// <summary>
	/// Charges the upgrade cost now and starts the timer. The level itself changes only when
	/// UpgradeItemFinished receives the server's new level.
	/// </summary>
	public void UpgradeWeaponSuccessful(Dictionary<string, object> iResult, object iSenderID)
	{
		WeaponID weaponID = (WeaponID)(int)iSenderID;
        WeaponInfo weaponInfo = GetWeaponInfo(weaponID);
        DateTime endTime = new DateTime();
        if(DateTime.TryParse(iResult["upgraded_at"].ToString(), out endTime))
		{
			BusyEndTime = endTime;
		}
		else
		{
			// Without a parsable server time, the end is the current game time plus
			// CurrentUpgradeDuration in minutes. For example, a 30 at 10:00 ends at 10:30.
			BusyEndTime = GameModel.instance.GetCurrentTime() + TimeSpan.FromMinutes(weaponInfo.CurrentUpgradeDuration);
		}
		
		PlayerModel.instance.ChargeCurrency(weaponInfo.CurrentUpgradeCost);
		
		upgradingWeapon = weaponID;
		UpdateTimer();
		
		SoundController.instance.PlaySound(SoundEnum.PurchaseSuccessful);
		
		if(weaponIDUpdateDelegate!=null)
		{
			weaponIDUpdateDelegate();
		}
		
        AnalyticsModel.instance.LogItemPurchase(weaponInfo,weaponInfo.CurrentUpgradeCost,PurchaseType.Upgrade);
	}
	
    /// <summary>
    /// Runs when the upgrade timer expires. It flags the wait, asks the server to finish the
    /// upgrade, and schedules CheckItemUpgradeFinished by name to run after 5 seconds.
    /// </summary>
    protected override void UpgradeItemComplete()
    {
        upgradeWaitingToFinish = true;

        ServerController.instance.UpgradeWeaponComplete(weaponUUIDs[upgradingWeapon], UpgradeItemFinished);
        Invoke("CheckItemUpgradeFinished",5);

        
    }

	/// <summary>
	/// XP is added before the level is replaced by the server's value. Listeners invoked by the
	/// delegate still see upgradingWeapon set, because it is cleared only afterwards.
	/// </summary>
	protected override void UpgradeItemFinished (Dictionary<string, object> iResult, object iSenderID)
	{
        upgradeWaitingToFinish = false;
        WeaponInfo weaponInfo = GetWeaponInfo(upgradingWeapon);
        
        if(weaponInfo == null) return;
        
        PlayerModel.instance.AddXP(weaponInfo.CurrentUpgradeXPReward);
		weaponLevels[upgradingWeapon] = ServerController.GetIntFromResponseData("level", iResult);

		if(weaponIDUpdateDelegate!=null)
		{
			weaponIDUpdateDelegate();
		}
		upgradingWeapon = WeaponID.None;
        
        string notificationText;
        notificationText = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(weaponInfo.weaponID),weaponInfo.Level.ToString());
        NotificationModel.instance.ShowText(notificationText, NotificationType.Normal);
		
	}
    
    public override void InstantUpgradeItemFinished (Dictionary<string, object> iResult, object iSenderID)
    {
        // Unlike the other callbacks, this sender is the WeaponInfo itself rather than a WeaponID.
        WeaponInfo weaponInfo = (WeaponInfo)iSenderID;

        int diamondUsed = ServerController.GetIntFromResponseData("diamond_cost", iResult);
        // The diamond cost reported by the server is charged through the fourth currency
        // component.
        PlayerModel.instance.ChargeCurrency(new Currency(0,0,0,diamondUsed));
        PlayerModel.instance.AddXP(weaponInfo.CurrentUpgradeXPReward);
		weaponLevels[weaponInfo.weaponID] = ServerController.GetIntFromResponseData("level", iResult);
		
		// A returned weapon_id means the instant action created the weapon, so its UUID is stored
		// and it is equipped.
		if(iResult["weapon_id"] != null)
		{
			weaponUUIDs[weaponInfo.weaponID] = iResult["weapon_id"].ToString();
            SelectWeapon(weaponInfo.weaponID);
		}

        if(weaponIDUpdateDelegate!=null)
        {
            weaponIDUpdateDelegate();
        }
        
        AnalyticsModel.instance.LogItemPurchase(AnalyticsModel.instance.GetItemString(weaponInfo,PurchaseType.InstantUpgrade),new Currency(0,0,0,diamondUsed));

        
        string notificationText;

        notificationText = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(weaponInfo.weaponID),weaponInfo.Level.ToString());
        NotificationModel.instance.ShowText(notificationText, NotificationType.Normal);
		
    }
	
	/// <summary>
	/// A weapon is buyable when its BaseUnlockLevel is at most the Academy level and its level is
	/// still 0.
	/// </summary>
	public List<WeaponID> GetAvailableToBuyWeapons()
	{
		return (from weapon in weaponList
        			where weapon.Value.BaseUnlockLevel <= (weapon.Value.LevelToCheckForUnlock) && weapon.Value.Level == 0
        			select weapon.Key).ToList();
	}
    
    /// <summary>
    /// Weapon unlocks are gated by the Academy level rather than this shop's own level.
    /// </summary>
    public override int LevelToCheckForUnlock {
	    get {
	        return AcademyModel.instance.Level;
	    } 
    } 
    
	
	/// <summary>
	/// Upgrades the shop building itself, not a weapon, and shares the same CheckCanUpgrade gate.
	/// </summary>
	public override bool UpgradeBuilding (){
		int cantUpgrade = CheckCanUpgrade(true);
		if(cantUpgrade == 0)
		{
			ServerController.instance.UpgradeWeaponShop(UpgradeBuildingSuccessful);
			return true;
		}
		return false;
	}

    protected override void UpgradeBuildingComplete()
    {
        base.UpgradeBuildingComplete();
        
        ServerController.instance.UpgradeWeaponShopComplete(UpgradeBuildingFinished);
    }

	
	/// <summary>
	/// Sends the equip request only. selectedWeapons changes in EquipWeaponSuccessful after the
	/// server confirms.
	/// </summary>
	public void SelectWeapon(WeaponID selectedWeapon)
	{
        if(!weaponUUIDs.ContainsKey(selectedWeapon))
        {
            UnityEngine.Debug.LogError("Attempt to select a weapon without a UUID (not purchased?)");
            return;
        }

		ServerController.instance.EquipWeapon(weaponUUIDs[selectedWeapon], GetWeaponType(selectedWeapon), EquipWeaponSuccessful, null, selectedWeapon);
	}

	public void EquipWeaponSuccessful (Dictionary<string, object> iResult, object iSenderID)
    {
        WeaponID weaponID = (WeaponID)(int)iSenderID;
        selectedWeapons[GetWeaponType(weaponID)] = weaponID;

        if(weaponIDUpdateDelegate!=null)
        {
            weaponIDUpdateDelegate();
        }
    }
    
    /// <summary>
    /// Any selection lacking a UUID aborts the whole batch before a request is sent. Keys are sent
    /// as WeaponType names.
    /// </summary>
    public void SelectWeapons(Dictionary<WeaponType, WeaponID> selections)
    {
        Dictionary<string, string> uuidSelections = new Dictionary<string, string>();
        
        foreach(KeyValuePair<WeaponType,WeaponID> kv in selections)
        {
            if(!weaponUUIDs.ContainsKey(kv.Value))
            {
                UnityEngine.Debug.LogError("Attempt to select a weapon without a UUID (not purchased?)" + kv.Value);
                return;
            }
            
            uuidSelections[kv.Key.ToString()] = weaponUUIDs[kv.Value];
        }
        
        // The original selections dictionary travels as the sender, so the callback applies
        // exactly what was requested.
        ServerController.instance.EquipWeapons(uuidSelections, EquipWeaponsSuccessful, null, selections);
    }

    public void EquipWeaponsSuccessful (Dictionary<string, object> iResult, object iSenderID)
    {
        Dictionary<WeaponType, WeaponID> selections = (Dictionary<WeaponType, WeaponID>)iSenderID;
        foreach(KeyValuePair<WeaponType, WeaponID> kv in selections)
        {
            selectedWeapons[kv.Key] = kv.Value;
            UnityEngine.Debug.Log("Selected weapon: " + kv.Value);

            // The delegate runs once per applied selection, so listeners fire several times for a
            // multi-type batch.
            if(weaponIDUpdateDelegate!=null)
            {
                weaponIDUpdateDelegate();
            }
        }
    }
}
