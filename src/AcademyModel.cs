/*
 * Keeps the academy building's per-stat upgrade data and levels on top of the shared
 * upgradable-building flow. InitializeAllItemInfo reads per-type stats, costs, times, XP and
 * diamond prices from a text resource into academyList. The levels the server reports go into
 * academyStatLevels. A stat upgrade runs in three steps: a request, a success callback that sets
 * BusyEndTime and upgradingStat, and a completion call that stores the server's new level and
 * resets upgradingStat to None. Listeners learn of each stat change through the static
 * academyTypeUpdateDelegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class AcademyModel : UpgradableBuildings {

    /// <summary>
    /// Set in Awake; AcademyPanel and AcademyStatBox reach the model only through this static, so
    /// it must be assigned before their Start methods run.
    /// </summary>
    public static AcademyModel instance = null;

    // --------------------------------------------------------
    // Variables
    // --------------------------------------------------------
    #region properties
    // Academy
    private Dictionary<AcademyType, int> academyStatLevels = new Dictionary<AcademyType, int>();
    /// <summary>
    /// Per-type tables built once by InitializeAllItemInfo; a second row for the same type makes
    /// Dictionary.Add throw and stops the load.
    /// </summary>
    private Dictionary<AcademyType, AcademyInfo> academyList = new Dictionary<AcademyType, AcademyInfo>();

    /// <summary>
    /// The stat whose timed upgrade is running, or None once it finishes. SyncAcademyStatLevels and
    /// UpgradeAcademyStatSuccessful set it, and UpgradeItemFinished resets it.
    /// </summary>
    public AcademyType upgradingStat
    {get; private set;}
    /// <summary>
    /// Gives the base class the upgrading stat as the enum's integer value.
    /// </summary>
    protected override int UpgradingItem
    {
        get
        {
            return (int)upgradingStat;
        }
    }
    protected override string UpgradingItemName
    {
        get
        {
            return LocalizationModel.instance.GetItemName((AcademyType)upgradingStat);
        }
    }
    /// <summary>
    /// The raw enum name, for example TopSpeed, with no localization.
    /// </summary>
    protected override string NoneLocalizedItemName
    {
        get
        {
            return upgradingStat.ToString();
        }
    }
    
    /// <summary>
    /// Max energy per building level, with index 0 holding level 1; InitializeBuilding fills it.
    /// </summary>
    private int[] maxEnergy;
    #endregion
    // --------------------------------------------------------
    // Accessors
    // --------------------------------------------------------
    #region properties
    
    public int CurrentMaxEnergy{
        get{
            // Level 0 yields 0 without touching the array; level 3 reads maxEnergy[2].
            return Level == 0 ? 0 : maxEnergy[Level - 1];
        }
            
    }
    
    /// <summary>
    /// These overrides give the base class the academy's own server calls for speed-up and instant
    /// upgrade.
    /// </summary>
    protected override ServerController.ServerCallDelegate SpeedUpServerEndpoint{
        get{
            return ServerController.instance.SpeedUpAcademy;
        }
    }
    protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint{
        get{
            return ServerController.instance.UpgradeAcademyInstant;
        }
    }
    #endregion
    // --------------------------------------------------------
    // Delegates
    // --------------------------------------------------------
    #region delegates
    public delegate void AcademyTypeUpdateDelegate(AcademyType updatedAcademyType);
    #endregion
    /// <summary>
    /// Static, so stat boxes can subscribe without a model reference. It is raised with the stat
    /// type after a stat upgrade starts, finishes, or is finished instantly.
    /// </summary>
    public static AcademyTypeUpdateDelegate academyTypeUpdateDelegate;
    #region base methods

    // --------------------------------------------------------
    // Base methods
    // --------------------------------------------------------

    void Awake()
    {
        instance = this;



    }
    
    protected override void Start()
    {
        base.Start();

    }
    #endregion
    // --------------------------------------------------------
    // Parsing
    // --------------------------------------------------------
    #region parsing
    protected override string[] InitializeBuilding()
    {

        // The max-energy block starts after the first column plus nine blocks of maxLevel values.
        // With maxLevel 10, it reads indices 91 through 100.
        string[] parsedValues = base.InitializeBuilding();
        int iParseIndex = 1;
        {

            int numLevels = this.maxLevel;
            // The values fill a local array that is then assigned to the field, so a cell that
            // fails to parse only logs and leaves that level at 0.
            int[] maxEnergy = new int[numLevels];
            for (int i = 0; i < numLevels; i++)
                if (!int.TryParse(parsedValues[i + (numLevels * 9) + iParseIndex], out maxEnergy[i]))
                    Debug.LogError(buildingID + " parsing failed at MaxEnergy" + i);
            this.maxEnergy = maxEnergy;


        }

        return null;
    }
    
    protected override void InitializeAllItemInfo ()
    {

        // Format of AcademyInfo
        // Type
        // Stat at all levels
        // Upgrade cost at all levels (x2 for coins/green)

        string strAcademyFile = "Documents/AcademyInfo";
        // Every academy row holds 20 levels, whatever the building's maxLevel is.
        int numLevels = 20;
        string academyFileString = FileModel.instance.LoadTextResource(strAcademyFile);
        if(academyFileString == null){
            Debug.LogError("Can't load AcademyInfo.txt");
        }
        // Each line is one row. Blank lines and rows with an empty first cell are skipped.
        string[] academyStringArray = academyFileString.Split('\n');
        foreach(string buildingString in academyStringArray)
        {
            if (buildingString.Trim() == string.Empty)
                continue;

            string[] parsedValues = GHTool.ParseRow(buildingString);
            if(parsedValues[0].Trim() == string.Empty){
                continue;
            }
            string sTypeString = parsedValues[0].Trim() ;
            // A row whose first cell names no AcademyType is logged and skipped, and the load goes
            // on.
            System.Object oTypeEnum = GHTool.GetEnum(typeof(AcademyType), sTypeString);
            if (oTypeEnum == null)
            {
                Debug.LogWarning(sTypeString + " is not found in AcademyType Enum");
                continue;
            }
            
            AcademyType type = (AcademyType)oTypeEnum;
            int iParseCounter;
            
            // Parse stats at each level
            float[] stats = new float[numLevels];
            iParseCounter = 1; // skip type and range

            for (int i = 0; i < numLevels; i++)
                if (!float.TryParse(parsedValues[i + iParseCounter], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out stats[i]))
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
            
            // Parse costs at each level
            Currency[] costs = new Currency[numLevels];

            // With 20 levels the row layout is: type at 0, stats at 1–20, coin/green cost pairs at
            // 21–60, upgrade times at 61–80, XP at 81–100 and diamond cost at 101–120. A row
            // therefore needs at least 121 cells.
            iParseCounter += numLevels;
            // i steps by two over the pairs, so level i/2 takes coins from column i and green
            // stars from column i+1. For example, i 4 reads columns 25 and 26 for level index 2. A
            // bad cell skips that level and leaves its costs entry at the default.
            for (int i = 0; i < numLevels * 2; i+=2)
            {
                int iCoin;
                
                if (!int.TryParse(parsedValues[i + iParseCounter], out iCoin))
                {
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
                    continue;
                }

                int iGreenStar;
                if (!int.TryParse(parsedValues[i + iParseCounter + 1], out iGreenStar))
                {
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
                    continue;
                }

                // Add new currency obj
                costs[(i)/2] = new Currency(iCoin, iGreenStar, 0, 0);
            }
            
            //Parse upgrade time
            float[] upgradeTimes = new float[numLevels];
            
            iParseCounter += numLevels * 2;
            for (int i = 0; i < numLevels; i++)
                if (!float.TryParse(parsedValues[i + iParseCounter], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out upgradeTimes[i]))
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
            
            //Parse XP gained
            int[] upgradeXPGain = new int[numLevels];
            
            iParseCounter += numLevels;
            for (int i = 0; i < numLevels; i++)
                if (!int.TryParse(parsedValues[i + iParseCounter], out upgradeXPGain[i]))
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
            
            //Parse diamond cost
            int[] diamondCost = new int[numLevels];
            
            iParseCounter += numLevels;
            for (int i = 0; i < numLevels; i++)
                if (!int.TryParse(parsedValues[i + iParseCounter], out diamondCost[i]))
                    Debug.LogError(type + " parsing failed at AcademyType" + i);
                
            
            
            AcademyInfo item = new AcademyInfo(type, numLevels, stats, costs, upgradeTimes, upgradeXPGain, diamondCost);
            academyList.Add(type, item);
        }
    }

    /// <summary>
    /// Applies the server's list of entries with type, level and optional upgraded_at. A null list
    /// changes nothing. The type arrives as the enum's integer value.
    /// </summary>
    public void SyncAcademyStatLevels(List<object> statLevels)
    {
        if (statLevels == null) return;

        foreach(Dictionary<string, object> statLevel in statLevels)
        {
            AcademyType type = (AcademyType)(int.Parse(statLevel["type"].ToString()));
            academyStatLevels[type] = (int.Parse(statLevel["level"].ToString()));

            // setup the timer
            if (statLevel.ContainsKey("upgraded_at") && statLevel["upgraded_at"] != null)
            {
                DateTime upgradedAt = DateTime.Parse(statLevel["upgraded_at"].ToString());
                // Only a time later than BusyEndTime replaces it. With several entries, the one
                // with the latest upgraded_at ends as upgradingStat, and a tie keeps the first one
                // seen.
                if (upgradedAt > this.BusyEndTime)
                {
                    this.BusyEndTime = upgradedAt;
                    this.upgradingStat = type;
                    this.UpdateTimer();
                }
            }
        }
    }

    /// <summary>
    /// A type with no row in AcademyInfo logs an error and yields null.
    /// </summary>
    public AcademyInfo GetAcademyInfo(AcademyType academyType)
    {
        if (academyList.ContainsKey(academyType))
            return academyList[academyType];

        Debug.LogError("No academy info found for given AcademyType: " + academyType);
        return null;
    }

    /// <summary>
    /// A type the server never reported logs a warning and counts as level 0.
    /// </summary>
    public int GetAcademyLevel(AcademyType academyType)
    {
        if (academyStatLevels.ContainsKey(academyType))
            return academyStatLevels[academyType];

        Debug.LogWarning("No academy stat level found for given AcademyType: " + academyType);
        return 0;
    }

    public float GetAcademyStat(AcademyType academyType)
    {
        return GetAcademyInfo(academyType).CurrentStat;
    }

    public float GetAcademyStatAtLevel(AcademyType academyType, int iLevel)
    {
        return GetAcademyInfo(academyType).GetStatAtLevel(iLevel);
    }
    #endregion
    // --------------------------------------------------------
    // Upgrade
    // --------------------------------------------------------
    #region upgrade

    public bool UpgradeAcademyStat(AcademyType academyType)
    {
        Debug.Log("Upgrading " + academyType);
        AcademyInfo academyInfo = GetAcademyInfo(academyType);
        // CheckCanUpgrade returns 0 when nothing blocks the upgrade, and failure flags otherwise.
        // True means the request was sent, not that the server accepted it. The type goes along as
        // the sender id so the callback knows which stat it was for.
        int iResult = academyInfo.CheckCanUpgrade(true);
        if (iResult == 0)
        {

            ServerController.instance.UpgradeStat(academyType, UpgradeAcademyStatSuccessful, null, academyType);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Success callback for UpgradeStat. It prefers the server's upgraded_at as the end time.
    /// Otherwise it uses now plus CurrentUpgradeDuration minutes, so a duration of 30 gives now +
    /// 30 min. The cost is charged only after this approval.
    /// </summary>
    public void UpgradeAcademyStatSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        AcademyType iSender = (AcademyType)iSenderID;
        AcademyInfo academyInfo = GetAcademyInfo(iSender);

        DateTime upgradeApproved;

        if (iResult.ContainsKey("upgraded_at") && DateTime.TryParse(iResult["upgraded_at"].ToString(), out upgradeApproved))
        {
            BusyEndTime = upgradeApproved;
        }
        else // default to client calculated
        {
            BusyEndTime = GameModel.instance.GetCurrentTime() +
                          TimeSpan.FromMinutes(academyInfo.CurrentUpgradeDuration);
        }

        PlayerModel.instance.ChargeCurrency(academyInfo.CurrentUpgradeCost);

        // upgradingStat is set before UpdateTimer so the timer refresh sees the new stat.
        upgradingStat = iSender;
        UpdateTimer();

        SoundController.instance.PlaySound(SoundEnum.PurchaseSuccessful);

        if (academyTypeUpdateDelegate != null)
            AcademyModel.academyTypeUpdateDelegate(iSender);

        AnalyticsModel.instance.LogItemPurchase(academyInfo as Upgradables, academyInfo.CurrentUpgradeCost, PurchaseType.Upgrade);
    }

    /// <summary>
    /// Marks the stat upgrade as waiting, asks the server to complete it, and schedules
    /// CheckItemUpgradeFinished five seconds later. UpgradeItemFinished resets the flag.
    /// </summary>
    protected override void UpgradeItemComplete()
    {
        upgradeWaitingToFinish = true;
        ServerController.instance.UpgradeStatComplete(upgradingStat, UpgradeItemFinished, null, null);

        Invoke("CheckItemUpgradeFinished", 5f);
    }

    /// <summary>
    /// The XP reward is read before the server's new level is stored. The delegate fires before
    /// upgradingStat resets to None, so listeners get the finished type. A null info returns early
    /// and leaves upgradingStat as it is.
    /// </summary>
    protected override void UpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        upgradeWaitingToFinish = false;

        AcademyInfo academyInfo = GetAcademyInfo(upgradingStat);
        if (academyInfo == null) return;

        PlayerModel.instance.AddXP(academyInfo.CurrentUpgradeXPReward);

        academyStatLevels[upgradingStat] = ServerController.GetIntFromResponseData("level", iResult);

        if (academyTypeUpdateDelegate != null)
            AcademyModel.academyTypeUpdateDelegate(upgradingStat);

        upgradingStat = AcademyType.None;

        string message = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(academyInfo.academyType), academyInfo.Level.ToString());
        NotificationModel.instance.ShowText(message, NotificationType.Normal, true);
    }

    /// <summary>
    /// Unlike the stat path, the sender id here is the AcademyInfo itself. The server's
    /// diamond_cost is charged in the fourth Currency slot, and the level comes from the response
    /// rather than being counted up locally.
    /// </summary>
    public override void InstantUpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        AcademyInfo academyInfo = (AcademyInfo)iSenderID;

        int diamondCost = ServerController.GetIntFromResponseData("diamond_cost", iResult);
        PlayerModel.instance.ChargeCurrency(new Currency(0, 0, 0, diamondCost));
        PlayerModel.instance.AddXP(academyInfo.CurrentUpgradeXPReward);

        academyStatLevels[academyInfo.academyType] = ServerController.GetIntFromResponseData("level", iResult);

        if (academyTypeUpdateDelegate != null)
            AcademyModel.academyTypeUpdateDelegate(academyInfo.academyType);

        AnalyticsModel.instance.LogItemPurchase(AnalyticsModel.instance.GetItemString(academyInfo, PurchaseType.InstantUpgrade), new Currency(0, 0, 0, diamondCost));

        string message = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(academyInfo.academyType), academyInfo.Level.ToString());
        NotificationModel.instance.ShowText(message, NotificationType.Normal, true);
    }
    #endregion

    /// <summary>
    /// Unlock checks for this building use the player's level, not the academy's.
    /// </summary>
    public override int LevelToCheckForUnlock
    {
        get
        {
            return PlayerModel.instance.playerLevel;
        }
    }

    /// <summary>
    /// Upgrades the academy building itself, apart from its stats; a result of 0 from
    /// CheckCanUpgrade lets the request go out.
    /// </summary>
    public override bool UpgradeBuilding()
    {
        int result = CheckCanUpgrade(true);
        if (result == 0)
        {
            ServerController.instance.UpgradeAcademy(UpgradeBuildingSuccessful, null, null);
            return true;
        }
        return false;
    }

    protected override void UpgradeBuildingComplete()
    {
        // Runs the base completion first, then reports completion to the server with
        // UpgradeBuildingFinished as the callback.
        base.UpgradeBuildingComplete();
        ServerController.instance.UpgradeAcademyComplete(UpgradeBuildingFinished, null, null);
    }
}
