/*
 * Drives a town building's upgrade life cycle: it loads per-level cost, duration, unlock, XP and
 * graphics tables from a text resource, reports whether an upgrade may start, and tracks a timed
 * upgrade through BusyEndTime. Server responses arrive through UpgradeBuildingSuccessful,
 * UpgradeBuildingFinished, InstantUpgradeBuildingFinished and SpeedUpSuccessful. Each one updates
 * the level, currency, XP or busy end time, then reschedules completion or notifies listeners.
 * UpdateTimer turns the remaining time into a delayed Invoke of the completion method, and
 * UpgradeBuildingComplete rechecks every five seconds until a finish handler clears
 * upgradeWaitingToFinish. buildingSynced, set by LoadBuildingState, gates CheckCanUpgrade.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Upgradable buildings base class
/// </summary>
public abstract class UpgradableBuildings : MonoBehaviour
{
    public BuildingID buildingID;
    protected int level;
    /// <summary>
    /// These tables are indexed by the current level: entry n describes the upgrade from level n to
    /// n+1. InitializeBuilding fills each one with maxLevel entries.
    /// </summary>
    protected Currency[] upgradeCosts;
    protected float[] upgradeDurations;
    protected int[] upgradeUnlockLevels;
    protected int[] upgradeXPRewards;
    /// <summary>
    /// Indexed by Level - 1, so entry n is the graphic shown at level n+1.
    /// </summary>
    protected int[] buildingGraphics;
    /// <summary>
    /// Called by RefreshTownTimer with this building's ID, the current upgrade duration in minutes
    /// (-1 at max level) and BusyEndTime.
    /// </summary>
    public System.Action<BuildingID, float, DateTime> townTimerUpdateDelegate;
    public System.Action itemTimerUpdateDelegate;
    public System.Action buildingUpdateDelegate;
    /// <summary>
    /// Receives true after an upgrade finishes and false when state is loaded from the server.
    /// </summary>
    public System.Action<bool> buildingUpdateDelegate2;

    /// <summary>
    /// True while the building itself, rather than an item it works on, is being upgraded; it
    /// decides which completion method UpdateTimer schedules.
    /// </summary>
    protected bool isUpgradingSelf;
    /// <summary>
    /// Set once the timed upgrade has run out and cleared only by a finish handler; while it stays
    /// set, CheckBuildingUpgradeFinished keeps re-entering completion.
    /// </summary>
    protected bool upgradeWaitingToFinish;
    /// <summary>
    /// Set by LoadBuildingState; until then CheckCanUpgrade returns 32.
    /// </summary>
    public bool buildingSynced;

    public abstract int LevelToCheckForUnlock { get; }
    public abstract bool UpgradeBuilding();

    public int maxLevel { get; protected set; }    
    public int Level
    {
        get
        {
            return level;
        }
        protected set
        {
            level = value;
        }
    }

    public DateTime BusyEndTime { get; protected set; }
    /// <summary>
    /// Compares against the game clock, so a BusyEndTime of DateTime.MinValue or any past time
    /// means idle.
    /// </summary>
    public bool Busy { get { return BusyEndTime > GameModel.instance.GetCurrentTime(); } }

    /// <summary>
    /// Resource and duration information
    /// </summary>
    public Currency CurrentUpgradeCost
    {
        get
        {
            // At max level there is no next upgrade, so the cost is an empty Currency and the
            // numeric getters below return -1. This also keeps them from indexing past the
            // maxLevel-long tables.
            if (Level == maxLevel)
            {
                return new Currency();
            }
            // Example: at level 3 this returns upgradeCosts[3], the cost of reaching level 4.
            return upgradeCosts[Level];
        }
    }
    public float CurrentUpgradeDuration
    {
        get
        {
            if (Level == maxLevel)
            {
                return -1;
            }
            return upgradeDurations[Level];
        }
    }
    public int CurrentUpgradeUnlockLevel
    {
        get
        {
            if (Level == maxLevel)
            {
                return -1;
            }
            return upgradeUnlockLevels[Level];
        }
    }
    public int CurrentUpgradeXPReward
    {
        get
        {
            if (Level == maxLevel)
            {
                return -1;
            }
            return upgradeXPRewards[Level];
        }
    }
    public int CurrentBuildingGraphics
    {
        get
        {
            // Level 0 has no table entry, so it shows graphic 1; level 5 shows
            // buildingGraphics[4].
            return Level == 0 ? 1 : buildingGraphics[Level - 1];
        }
    }

    /// <summary>
    /// Zero means no item is upgrading. A nonzero value takes priority over a building upgrade in
    /// UpdateTimer and SpeedUp.
    /// </summary>
    protected virtual int UpgradingItem { get { return 0; } }
    protected virtual string UpgradingItemName { get { return UpgradingItem.ToString(); } }
    protected virtual string NoneLocalizedItemName { get { return UpgradingItem.ToString(); } }
    protected virtual void UpgradeItemComplete() { }

    protected virtual void UpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID) { }
    public virtual void InstantUpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID) { }

    /// <summary>
    /// Scheduled five seconds after UpgradeBuildingComplete; it re-enters that method while no
    /// finish response has arrived, which forms a retry loop.
    /// </summary>
    protected void CheckBuildingUpgradeFinished()
    {
        if (upgradeWaitingToFinish)
        {
            UpgradeBuildingComplete();
        }
    }

    /// <summary>
    /// Same retry pattern for item upgrades: it re-enters UpgradeItemComplete while
    /// upgradeWaitingToFinish stays set.
    /// </summary>
    protected void CheckItemUpgradeFinished()
    {
        if (upgradeWaitingToFinish)
        {
            UpgradeItemComplete();
        }
    }

    protected virtual void Start()
    {
        // Starts idle; LoadBuildingState may later move BusyEndTime forward.
        BusyEndTime = DateTime.MinValue;
        InitializeBuilding();
        InitializeAllItemInfo();
    }

    protected void UpdateTimer()
    {
        // Stays 0 when the building is not busy, so the completion below is invoked with no delay
        // rather than skipped.
        float remainingSeconds = 0;

        if (Busy)
        {
            // Example: a BusyEndTime 90 seconds ahead gives 90, so completion fires in 90 seconds.
            remainingSeconds = Convert.ToSingle(BusyEndTime.Subtract(GameModel.instance.GetCurrentTime()).TotalSeconds);
            Debug.Log(buildingID.ToString() + " upgrade has " + remainingSeconds + " seconds left.");
        }

        RefreshTownTimer();

        if (UpgradingItem != 0)
        {
            // Cancelling first keeps repeated calls from stacking several pending completions. An
            // item upgrade takes precedence over a building upgrade.
            CancelInvoke("UpgradeItemComplete");
            Invoke("UpgradeItemComplete", remainingSeconds);
        }
        else if (isUpgradingSelf)
        {
            CancelInvoke("UpgradeBuildingComplete");
            Invoke("UpgradeBuildingComplete", remainingSeconds);
        }
    }

    /// <summary>
    /// Notifies the item timer listener first, then the town timer with the values it needs to draw
    /// progress.
    /// </summary>
    public void RefreshTownTimer()
    {
        if (itemTimerUpdateDelegate != null)
        {
            itemTimerUpdateDelegate();
        }

        //Refresh timer
        if (townTimerUpdateDelegate != null)
        {
            townTimerUpdateDelegate(buildingID, CurrentUpgradeDuration, BusyEndTime);
        }
    }


    public void UpgradeBuildingSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        // Logged and charged with CurrentUpgradeCost before the level changes, so the amount is
        // the cost of this upgrade.
        AnalyticsModel.instance.LogItemPurchase(this, CurrentUpgradeCost, PurchaseType.Upgrade);

        DateTime upgradeTime = new DateTime();
        // The server's upgraded_at value becomes the end time. If it doesn't parse, the end is
        // estimated locally from the duration in minutes; for example, a 30 minute upgrade ends 30
        // minutes from now.
        if (DateTime.TryParse(iResult["upgraded_at"].ToString(), out upgradeTime))
        {
            BusyEndTime = upgradeTime;
        }
        else
        {
            BusyEndTime = GameModel.instance.GetCurrentTime() + TimeSpan.FromMinutes(CurrentUpgradeDuration);
        }
        PlayerModel.instance.ChargeCurrency(CurrentUpgradeCost);

        SoundController.instance.PlaySound(SoundEnum.PurchaseSuccessful);

        if (GameModel.isTestMode)
        {
            Debug.Log("Upgrading " + name + " finishes at " + BusyEndTime.ToString());
        }

        // Must be set before UpdateTimer runs, or UpdateTimer schedules no completion.
        isUpgradingSelf = true;
        UpdateTimer();
    }

    /// <summary>
    /// The base version only marks the upgrade as due and rechecks in five seconds. The loop ends
    /// when UpgradeBuildingFinished or InstantUpgradeBuildingFinished clears the flag.
    /// </summary>
    protected virtual void UpgradeBuildingComplete()
    {
        upgradeWaitingToFinish = true;

        Invoke("CheckBuildingUpgradeFinished", 5f);
    }

    protected virtual void UpgradeBuildingFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        upgradeWaitingToFinish = false;
        // XP is read before the level is replaced, so it is the reward for the upgrade just
        // completed. The new level comes from the server's level field, not from Level + 1.
        PlayerModel.instance.AddXP(CurrentUpgradeXPReward);
        level = ServerController.GetIntFromResponseData("level", iResult);

        if (buildingUpdateDelegate != null)
        {
            buildingUpdateDelegate();
        }

        if (buildingUpdateDelegate2 != null)
        {
            buildingUpdateDelegate2(true);
        }

        isUpgradingSelf = false;

        string iMessage = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(buildingID), Level.ToString());
        NotificationModel.instance.ShowText(iMessage, NotificationType.Normal, false);

        SoundController.instance.PlaySound(SoundEnum.BuildingUpgrade);
    }

    /// <summary>
    /// Returns one code: 0 when the upgrade may start, 32 when not yet synced, 4 at max level, 8
    /// when the unlock level isn't reached, 1 when busy and 16 when currency is short. The else-if
    /// chain checks in that order, so only the first failing condition is reported; for example, a
    /// busy building at max level returns 4. With showMessage set, it also shows the matching
    /// message or panel.
    /// </summary>
    public int CheckCanUpgrade(bool showMessage = true)
    {
        if (!buildingSynced) return 32;

        int returnValue = 0;
        if (Level >= maxLevel)
        {
            if (showMessage)
            {
                string message = LocalizationModel.instance.GetLocalizedString("BUILDING_MAX") + ".";
                message = GHTool.ReplaceStringInString(message, "[XXX]", buildingID.ToString());
                NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            }
            returnValue |= 4;
        }

        else if (CurrentUpgradeUnlockLevel > LevelToCheckForUnlock)
        {
            if (showMessage)
            {
                string message = string.Empty;
                // Academy upgrades use a different alert text from other buildings; both put the
                // required level in place of [XXX].
                if (buildingID == BuildingID.Academy)
                {
                    message = LocalizationModel.instance.GetLocalizedString("PLAYER_ALERT1");
                    message = GHTool.ReplaceStringInString(message, "[XXX]", CurrentUpgradeUnlockLevel.ToString());
                }
                else
                {
                    message = LocalizationModel.instance.GetLocalizedString("PLAYER_ALERT2");
                    message = GHTool.ReplaceStringInString(message, "[XXX]", CurrentUpgradeUnlockLevel.ToString());
                }

                NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            }
            returnValue |= 8;
        }

        else if (Busy)
        {
            if (showMessage)
            {
                // While busy, the player is offered an instant finish of the running upgrade,
                // priced from the current cost and duration.
                PanelModel.instance.CreateInstantUpgradePanelScript(InstantUpgradeServerEndpoint,
                    new ServerController.ConnectionSuccessfulDelegate(InstantUpgradeBuildingFinished),
                    Currency.CalculateInstantUpgradeCost(CurrentUpgradeCost, CurrentUpgradeDuration),
                    LocalizationModel.instance.GetItemName(buildingID),
                    true,
                    AnalyticsModel.instance.GetItemString(this, PurchaseType.InstantUpgrade),
                    null);
            }
            returnValue |= 1;
        }

        else if (PlayerModel.instance.playerCurrency < CurrentUpgradeCost)
        {
            if (showMessage)
            {
                // When currency is short, this offers to buy the shortfall with diamonds and
                // passes UpgradeBuilding as the follow-up action.
                PanelModel.instance.CreateSpendDiamondPanelScript(Currency.CalculateDiamondCost(PlayerModel.instance.playerCurrency, CurrentUpgradeCost), UpgradeBuilding, 
                    AnalyticsModel.instance.GetItemString(this, PurchaseType.Upgrade));
            }
            returnValue |= 16;
        }

        return returnValue;
    }

    #region InstantUpgrade
    /// <summary>
    /// Unlike CheckCanUpgrade, this doesn't test busy state or currency; once the max-level and
    /// unlock checks pass, it always opens the instant upgrade panel.
    /// </summary>
    public void InstantUpgrade()
    {
        if (Level >= maxLevel)
        {
            string message = buildingID.ToString() + " is already at the maximum level.";
            NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            return;
        }

        else if (CurrentUpgradeUnlockLevel > LevelToCheckForUnlock)
        {
            string message = string.Empty;
            if (buildingID == BuildingID.Academy)
            {
                message = LocalizationModel.instance.GetLocalizedString("PLAYER_ALERT1"); 
                message = GHTool.ReplaceStringInString(message, "[XXX]", CurrentUpgradeUnlockLevel.ToString());
            }
            else
            {
                message = LocalizationModel.instance.GetLocalizedString("PLAYER_ALERT2");
                message = GHTool.ReplaceStringInString(message, "[XXX]", CurrentUpgradeUnlockLevel.ToString());
            }
            
            NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            return;
        }

        PanelModel.instance.CreateInstantUpgradePanelScript(InstantUpgradeServerEndpoint,
            new ServerController.ConnectionSuccessfulDelegate(InstantUpgradeBuildingFinished),
            Currency.CalculateInstantUpgradeCost(CurrentUpgradeCost, CurrentUpgradeDuration),
            LocalizationModel.instance.GetItemName(buildingID),
            false, AnalyticsModel.instance.GetItemString(this, PurchaseType.InstantUpgrade), null);
    }

    protected virtual void InstantUpgradeBuildingFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        // The server reports the diamond price charged, and it goes into the fourth Currency
        // component.
        int diamondCost = ServerController.GetIntFromResponseData("diamond_cost", iResult);

        PlayerModel.instance.ChargeCurrency(new Currency(0, 0, 0, diamondCost));
        // XP is granted before the level is replaced, so it matches the upgrade just bought.
        PlayerModel.instance.AddXP(CurrentUpgradeXPReward);

        AnalyticsModel.instance.LogItemPurchase(AnalyticsModel.instance.GetItemString(this, PurchaseType.InstantUpgrade),
                                                new Currency(0, 0, 0, diamondCost));

        level = ServerController.GetIntFromResponseData("level", iResult);

        // If a timed upgrade was running, its pending completion and the five-second retry are
        // both cancelled and the building returns to idle, so the timed path can't complete a
        // second time.
        if (isUpgradingSelf)
        {
            CancelInvoke("UpgradeBuildingComplete");
            CancelInvoke("CheckBuildingUpgradeFinished");
            upgradeWaitingToFinish = false;
            isUpgradingSelf = false;
            BusyEndTime = DateTime.MinValue;
            RefreshTownTimer();
        }

        if (buildingUpdateDelegate != null)
        {
            buildingUpdateDelegate();
        }

        if (buildingUpdateDelegate2 != null)
        {
            buildingUpdateDelegate2(true);
        }

        string iMessage = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(buildingID), Level.ToString());
        NotificationModel.instance.ShowText(iMessage, NotificationType.Normal, false);

        SoundController.instance.PlaySound(SoundEnum.BuildingUpgrade);
    }

    #endregion

    #region SpeedUp
    /// <summary>
    /// Null in the base class, and SpeedUp refuses to run while it is null;
    /// InstantUpgradeServerEndpoint below likewise returns null here.
    /// </summary>
    protected virtual ServerController.ServerCallDelegate SpeedUpServerEndpoint
    {
        get { return null; }
    }

    protected virtual ServerController.ServerCallDelegate InstantUpgradeServerEndpoint
    {
        get { return null; }
    }

    public void SpeedUp()
    {
        if (!Busy)
        {
            Debug.LogError("Building is not busy, no need to speedup.");
            return;
        }

        if (SpeedUpServerEndpoint == null)
        {
            Debug.LogError("No speed up endpoint defined for this building.");
            return;
        }

        // If neither an item nor the building is upgrading, both strings stay empty.
        string desc = string.Empty;
        string analyticItemName = string.Empty;
        if (UpgradingItem != 0)
        {
            desc = UpgradingItemName;
            analyticItemName = AnalyticsModel.instance.GetItemString(NoneLocalizedItemName, PurchaseType.SpeedUp);
        }
        else if (isUpgradingSelf)
        {
            desc = LocalizationModel.instance.GetItemName(buildingID);
            analyticItemName = AnalyticsModel.instance.GetItemString(this, PurchaseType.SpeedUp);
        }

        // The price is computed from BusyEndTime alone.
        PanelModel.instance.CreateSpeedUpUpgradePanelScript(SpeedUpServerEndpoint,
            SpeedUpSuccessful,
            Currency.CalculateSpeedUpCost(BusyEndTime),
            desc,
            analyticItemName);
    }

    protected void SpeedUpSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        int diamondCost = ServerController.GetIntFromResponseData("diamond_cost", iResult);

        Currency spendAmount = new Currency(0, 0, 0, diamondCost);
        PlayerModel.instance.ChargeCurrency(spendAmount);

        // Ending the busy time now makes UpdateTimer schedule completion with no delay.
        BusyEndTime = GameModel.instance.GetCurrentTime();
        UpdateTimer();

        // Falls back to "unknown" when the sender ID is null or empty.
        string iSource = "unknown";
        if (iSenderID != null)
        {
            string iSenderIDString = iSenderID.ToString();
            if (iSenderIDString.Length > 0)
                iSource = iSenderIDString;
        }

        AnalyticsModel.instance.LogSpeedUpItem(iSource, spendAmount);
    }
    #endregion

    /// <summary>
    /// Reads this building's row from the BuildingInfo text resource and returns it, or returns
    /// null if the resource or row is missing. With maxLevel 20 the row layout is: column 0 the
    /// BuildingID name, 1–20 graphics, 21–60 gold and bean cost pairs, 61–80 durations, 81–100
    /// unlock levels and 101–120 XP rewards. A row therefore needs at least 121 columns.
    /// </summary>
    protected virtual string[] InitializeBuilding()
    {

        string[] buildingInfo = null;

        string iFileName = "Documents/BuildingInfo";
        int myMaxLevel = 20;

        // Set before loading, so maxLevel is 20 even when no row is found.
        maxLevel = myMaxLevel;

        string saveDataText = FileModel.instance.LoadTextResource(iFileName);
        if (saveDataText == null)
        {
            Debug.LogError("Can't load BuildingInfo.txt");
            return buildingInfo;
        }

        string[] buildingInfoText = saveDataText.Split('\n');
        foreach (string rowText in buildingInfoText)
        {
            // Blank lines and rows with an empty first cell are skipped, and rows naming another
            // building are skipped after the enum lookup. If several rows match, the last one
            // wins.
            if (rowText.Trim() == string.Empty)
            {
                continue;
            }

            string[] row = GHTool.ParseRow(rowText);
            if (row[0].Trim() == string.Empty)
            {
                continue;
            }

            BuildingID thisType;
            string typeStringInFile = row[0].Trim();
            object enumObject = GHTool.GetEnum(typeof(BuildingID), typeStringInFile);
            if (enumObject == null)
            {
                Debug.LogError(typeStringInFile + " is not found in BuildingID Enum");
            }
            else
            {
                thisType = (BuildingID)enumObject;
                if (thisType != buildingID)
                {
                    continue;
                }

                buildingInfo = row;

                int columnIndex = 1;

                //BuildingGraphics
                int[] buildingGraphics = new int[myMaxLevel];
                for (int iRow = 0; iRow < myMaxLevel; iRow++)
                {
                    // A failed parse is logged and leaves 0 in that slot, and parsing carries on.
                    if (!int.TryParse(row[iRow + columnIndex], out buildingGraphics[iRow]))
                    {
                        Debug.LogError(thisType.ToString() + " parsing failed at buildingGraphics" + iRow);
                    }
                    else
                    { }
                }
                this.buildingGraphics = buildingGraphics;

                //UpgradeCost
                Currency[] upgradeCosts = new Currency[myMaxLevel];
                columnIndex += myMaxLevel;
                // iRow steps by two across 40 columns, and the pair at columns 21+iRow and 22+iRow
                // becomes upgradeCosts[iRow/2]. For example, iRow 4 reads columns 25 and 26 into
                // the level 2 cost. A failed pair leaves that entry at its default.
                for (int iRow = 0; iRow < myMaxLevel * 2; iRow += 2)
                {
                    int upgradeCostsGold;
                    if (!int.TryParse(row[iRow + columnIndex], out upgradeCostsGold))
                    {
                        Debug.LogError(thisType.ToString() + " parsing failed at upgradeCostsGold" + iRow);
                    }
                    else
                    {
                        int upgradeCostsBean;
                        if (!int.TryParse(row[iRow + columnIndex + 1], out upgradeCostsBean))
                        {
                            Debug.LogError(thisType.ToString() + " parsing failed at upgradeCostsBean" + iRow);
                        }
                        else
                        {
                            upgradeCosts[iRow / 2] = new Currency(upgradeCostsGold, upgradeCostsBean, 0, 0);
                        }
                    }
                }
                this.upgradeCosts = upgradeCosts;

                //UpgradeDurations
                float[] upgradeDurations = new float[myMaxLevel];
                columnIndex += myMaxLevel * 2;
                for (int iRow = 0; iRow < myMaxLevel; iRow++)
                {
                    // Uses the invariant culture with thousands separators allowed, so "1,500.5"
                    // reads the same on any device locale.
                    if (!float.TryParse(row[iRow + columnIndex], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out upgradeDurations[iRow]))
                    {
                        Debug.LogError(thisType.ToString() + " parsing failed at upgradeDurations" + iRow);
                    }
                    else
                    { }
                }
                this.upgradeDurations = upgradeDurations;

                //upgradeUnlockLevels
                int[] upgradeUnlockLevels = new int[myMaxLevel];
                columnIndex += myMaxLevel;
                for (int iRow = 0; iRow < myMaxLevel; iRow++)
                {
                    if (!int.TryParse(row[iRow + columnIndex], out upgradeUnlockLevels[iRow]))
                    {
                        Debug.LogError(thisType.ToString() + " parsing failed at upgradeUnlockLevels" + iRow);
                    }
                    else
                    { }
                }
                this.upgradeUnlockLevels = upgradeUnlockLevels;

                //UpgradeXPRewards
                int[] upgradeXPRewards = new int[myMaxLevel];
                columnIndex += myMaxLevel;
                for (int iRow = 0; iRow < myMaxLevel; iRow++)
                {
                    if (!int.TryParse(row[iRow + columnIndex], out upgradeXPRewards[iRow]))
                    {
                        Debug.LogError(thisType.ToString() + " parsing failed at upgradeXPRewards" + iRow);
                    }
                    else
                    { }
                }
                this.upgradeXPRewards = upgradeXPRewards; 
            }
        }

        if (buildingInfo == null)
        {
            Debug.Log("Cannot find " + buildingID.ToString() + " BuildingInfo.txt");
        }

        return buildingInfo;
    }

    protected virtual void InitializeAllItemInfo()
    {
    }

    /// <summary>
    /// Applies server state: the level is set directly, level 0 immediately calls UpgradeBuilding,
    /// and a later busyUntil resumes the timed upgrade.
    /// </summary>
    public void LoadBuildingState(int level, DateTime busyUntil)
    {
        this.level = level;

        if (level == 0)
        {
            UpgradeBuilding();
        }

        // DateTime.MinValue means no upgrade is in progress, and a time no later than the current
        // BusyEndTime is ignored, so a later local end time isn't moved back.
        if (busyUntil != DateTime.MinValue && busyUntil > BusyEndTime)
        {
            BusyEndTime = busyUntil;

            isUpgradingSelf = true;
            UpdateTimer();
        }

        // From here on CheckCanUpgrade stops returning 32. Listeners receive false, which marks a
        // load rather than a finished upgrade.
        buildingSynced = true;

        if (buildingUpdateDelegate != null) 
        {
            buildingUpdateDelegate();
        }

        if (buildingUpdateDelegate2 != null)
        {
            buildingUpdateDelegate2(false);
        }
    }
}
