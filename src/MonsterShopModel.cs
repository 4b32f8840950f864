/*
 * Keeps the monster shop's state: per-monster static data parsed from a text resource, each owned
 * monster's level and server UUID, the one monster being upgraded, the selected battle monster,
 * and a bean stock that grows over time. Player actions such as hatch, buy, upgrade, evolve,
 * select and collect first pass a local check, then call ServerController with a success callback.
 * Only those callbacks charge currency, award XP, write levels and fire monsterUpdateDelegate or
 * monsterShopBeansUpdateDelegate. Levels and UUIDs arrive through SyncMonsterLevels, and building
 * state through LoadBuildingState. A coroutine waits for both syncs before starting a bean loop
 * that runs every three seconds, while building upgrades and timers come from the
 * UpgradableBuildings base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Globalization;

public class MonsterShopModel : UpgradableBuildings
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one other models reach.
    /// </summary>
    public static MonsterShopModel instance;

    /// <summary>
    /// Level per monster, where 0 means not owned. Every monster loaded in InitializeAllItemInfo
    /// starts at 0, and server syncs and success callbacks overwrite the value.
    /// </summary>
    private Dictionary<MonsterID, int> monsterLevels = new Dictionary<MonsterID, int>();
    /// <summary>
    /// Server-side id per owned monster. Upgrade, evolve, select and complete calls index this with
    /// [], so they need an entry for the monster or they throw KeyNotFoundException.
    /// </summary>
    private Dictionary<MonsterID, string> monsterUUIDs = new Dictionary<MonsterID, string>();
    /// <summary>
    /// Static data built once from the MonsterInfo resource and keyed by monster; GetMonsterInfo
    /// reads from it.
    /// </summary>
    private Dictionary<MonsterID, MonsterInfo> monsterList = new Dictionary<MonsterID, MonsterInfo>();
    /// <summary>
    /// Stays null until UpdateHatchableMonsterList first runs, so CanHatchMonster and
    /// HatchableMonsterList need that call to have happened.
    /// </summary>
    private List<MonsterID> hatchableMonsterList;
    /// <summary>
    /// Allows one hatch per shop level. A hatch sets it, and a finished building upgrade, normal or
    /// instant, clears it.
    /// </summary>
    private bool hatchedMonsterThisLevel;

    public List<MonsterID> allMonsterIDs = new List<MonsterID>();

    /// <summary>
    /// Only SelectMonsterSuccessful and SyncSelectMonsterFromUUID change this, so it always
    /// reflects a server-confirmed choice.
    /// </summary>
    public MonsterID selectedMonster { get; private set; }
    /// <summary>
    /// Holds MonsterID.None when no monster upgrade is running; the base class only sees it through
    /// UpgradingItem and the name properties below.
    /// </summary>
    public MonsterID upgradingMonster { get; private set; } // Monster currently upgrading

    /// <summary>
    /// The base class tracks the upgrading item as an int, so the enum is cast here.
    /// </summary>
    protected override int UpgradingItem { get { return (int)upgradingMonster; } }
    protected override string UpgradingItemName { get { return LocalizationModel.instance.GetItemName(upgradingMonster); } }
    protected override string NoneLocalizedItemName { get { return upgradingMonster.ToString(); } }

    /// <summary>
    /// Returns a copy, so callers cannot change the list the model keeps.
    /// </summary>
    public List<MonsterID> HatchableMonsterList { get { return new List<MonsterID>(hatchableMonsterList); } }
    public bool CanHatchMonster { get { return hatchableMonsterList.Count > 0; } }

    /// <summary>
    /// Starts true, so a full-capacity server sync only fires after at least one tick has added
    /// beans and then capacity is hit.
    /// </summary>
    private bool atFullCapacity = true;

    public Action monsterShopBeansUpdateDelegate;

    /// <summary>
    /// Beans produced in the shop but not yet claimed by the player; this is separate from the
    /// player's own Beans currency.
    /// </summary>
    public int monsterShopBeans { get; private set; }

    /// <summary>
    /// Start of the current accrual window. Time before it has already been turned into beans.
    /// </summary>
    private DateTime lastCollected;

    /// <summary>
    /// Capacity per building level, filled by InitializeBuilding; index Level - 1 belongs to that
    /// level.
    /// </summary>
    public int[] beanCapacities { get; private set; }
    public int CurrentBeanCapacity
    {
        get
        {
            // Level 0 has no capacity. At Level 3, for example, the value is read from
            // beanCapacities[2].
            return Level == 0 ? 0 : beanCapacities[Level - 1];
        }
    }

    public Action monsterUpdateDelegate;

    /// <summary>
    /// Endpoints handed to the base class so its shared speed-up and instant-upgrade flows hit the
    /// monster shop's server routes.
    /// </summary>
    protected override ServerController.ServerCallDelegate SpeedUpServerEndpoint
    {
        get
        {
            return ServerController.instance.SpeedUpMonsterShop;
        }
    }

    protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint
    {
        get
        {
            return ServerController.instance.UpgradeMonsterShopInstant;
        }
    }

    /// <summary>
    /// Sum of the current production rates of all owned monsters, recomputed by
    /// BeanProductionRateUpdateHandler after every monster update.
    /// </summary>
    private float beanPerHour;

    /// <summary>
    /// Set only at the end of SyncMonsterLevels; the bean coroutine polls it.
    /// </summary>
    private bool monsterSynced = false;
    public bool MonsterSynced { get { return monsterSynced; } }

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();

        // Because this runs on monsterUpdateDelegate, every hatch, buy, upgrade, evolve or sync
        // recomputes beanPerHour.
        monsterUpdateDelegate += BeanProductionRateUpdateHandler;
        // The hatchable list is rebuilt whenever the building reports an update, such as a level
        // change.
        buildingUpdateDelegate += UpdateHatchableMonsterList;
        // Bean accrual must not start before levels are known, or beanPerHour would still be 0 and
        // lastCollected would be reset, dropping the offline backlog.
        StartCoroutine(UpdateMonsterShopBeansSoon());
    }

    private IEnumerator UpdateMonsterShopBeansSoon()
    {
        while (!buildingSynced || !monsterSynced) yield return new WaitForSeconds(1);

        if (GameModel.isTestMode && !monsterSynced) PanelModel.instance.CreateAlertPanel("Bug resolved!", "Tell Alex & Sam to see this");


        while (!monsterSynced) yield return new WaitForSeconds(1);
        // Starts the self-rescheduling bean loop; each run of UpdateMonsterShopBeans schedules the
        // next one.
        UpdateMonsterShopBeans();
    }

    protected override string[] InitializeBuilding()
    {
        // The base parser returns the row's tokens, and the bean capacities are read from columns
        // after the ones it handles.
        string[] tokens = base.InitializeBuilding();

        int levelCount = maxLevel;
        int[] beanCapacities = new int[levelCount];
        // Skips one leading token plus eight columns per level. With maxLevel 5, for example, the
        // offset is 41 and capacities are read from tokens 41 to 45.
        int beanCapacitiesOffset = 1 + levelCount * 8;
        for (int i = 0; i < levelCount; i++)
        {
            // A failed parse logs the error and leaves that level's capacity at 0.
            if (!int.TryParse(tokens[i + beanCapacitiesOffset], out beanCapacities[i]))
            {
                Debug.LogError(buildingID.ToString() + " parsing failed at BeanCapacities" + i);
            }
        }
        this.beanCapacities = beanCapacities;

        // This override returns null rather than the tokens it received.
        return null;
    }

    protected override void InitializeAllItemInfo ()
    {
        string textPath = "Documents/MonsterInfo";
        // Every per-level array below has exactly this many entries, and each per-level column
        // block in a row is this many tokens wide.
        int MaxLevel = 30; // Max level of a monster
        int MaxEvolution = MonsterInfo.MaxEvolution;

        // Rows are read in a fixed column order, and tokenCount moves forward through the blocks.
        // A row that is too short throws IndexOutOfRangeException on the tokens array.
        string monsterData = FileModel.instance.LoadTextResource(textPath);

        if (monsterData == null)
        {
            Debug.LogError("Can't load MonsterInfo.txt");
            return;
        }

        string[] rows = monsterData.Split('\n');

        foreach (string row in rows)
        {
            if (row.Trim() == string.Empty) continue; // Ignore empty line

            string[] tokens = GHTool.ParseRow(row);

            if (tokens[0].Trim() == string.Empty) continue; // Ignore comment line

            int tokenCount = 0; // Current token index

            string monsterName = tokens[tokenCount].Trim();
            
            /////////////////
            /// Monster ID
            /////////////////
            var idtest = GHTool.GetEnum(typeof(MonsterID), monsterName);
            if (idtest == null)
            {
                Debug.LogError(monsterName + " is not found in MonsterID Enum");
                continue;
            }
            MonsterID monsterID = (MonsterID)idtest;
            // In beta builds Sabertooth is skipped before any dictionary is filled, so it does not
            // exist anywhere in the model.
            if (GameModel.isBetaBuild && MonsterID.Sabertooth == monsterID) continue;
            tokenCount++;

            // These two columns are parsed with int.Parse, so a bad value throws instead of
            // logging and skipping the row.
            int baseUnlockLevel = int.Parse(tokens[tokenCount]);
            int baseLevel = int.Parse(tokens[tokenCount + 1]);
            
            ///////////////////
            /// Base Level
            ///////////////////
            int[] unlockLevels = new int[MaxLevel];
            for (int i = 0; i < MaxLevel; i++)
            {
                // Levels below the base level are marked -1, and the rest unlock at
                // baseUnlockLevel. With baseLevel 3 and baseUnlockLevel 4, indices 0 and 1 hold -1
                // and indices 2 to 29 hold 4.
                unlockLevels[i] = i < (baseLevel - 1) ? -1 : baseUnlockLevel;
            }
            tokenCount += 2;

            /// Battle Info
            float damageDisplayFactor = 0;
            // Numbers are parsed with the invariant culture, so a "." decimal point works whatever
            // the device locale. A bad factor skips the whole monster.
            if (!float.TryParse(tokens[tokenCount], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out damageDisplayFactor))
            {
                Debug.LogError(monsterID.ToString() + " parsing failed at DamageDisplayFactor");
                continue;
            }
            tokenCount++;

            /// Evolution
            int[] EvolutionMaxLevel = new int[MaxEvolution];
            for (int i = 0; i < MaxEvolution; i++)
            {
                // A failed parse leaves 0 in that slot and moves on; the row is still accepted.
                if (!int.TryParse(tokens[i + tokenCount].Trim(), out EvolutionMaxLevel[i]))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at EvolutionMaxLevel" + (i + 1));
                    continue;
                }
            }
            tokenCount += MaxEvolution;

            /// Required Star
            int[] StarRequired = new int[MaxEvolution];
            for (int i = 0; i < MaxEvolution; i++)
            {
                if (!int.TryParse(tokens[i + tokenCount].Trim(), out StarRequired[i]))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at EvolutionStarRequired" + (i + 1));
                    continue;
                }
            }
            tokenCount += MaxEvolution;

            // XP
            int[] EvolutionXP = new int[MaxEvolution];
            for (int i = 0; i < MaxEvolution; i++)
            {
                if (!int.TryParse(tokens[i + tokenCount], out EvolutionXP[i]))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at EvolutionXP" + (i + 1));
                    continue;
                }
            }

            // Per-level XP reward, split at the first two evolution caps. With caps 10 and 20,
            // indices 0 to 8 get EvolutionXP[0], 9 to 18 get EvolutionXP[1], and 19 to 29 get
            // EvolutionXP[2].
            int[] xpreward = new int[MaxLevel];
            for (int j = 0; j < EvolutionMaxLevel[0] - 1; j++)
            {
                xpreward[j] = EvolutionXP[0];
            }

            for (int j = EvolutionMaxLevel[0] - 1; j < EvolutionMaxLevel[1] - 1; j++)
            {
                xpreward[j] = EvolutionXP[1];
            }
            // This reads EvolutionXP[2] and EvolutionMaxLevel[1], so it relies on MaxEvolution
            // being at least 3.
            for (int j = EvolutionMaxLevel[1] - 1; j < MaxLevel; j++)
            {
                xpreward[j] = EvolutionXP[2];
            }
            // The XP block is only skipped here, after the reward table is built, because the
            // loops above index EvolutionXP rather than tokens.
            tokenCount += MaxEvolution;

            /// Evolve Cost
            Dictionary<Gem, int>[] evolveCost = new Dictionary<Gem, int>[2];

            // Two evolve stages, each 9 tokens: red tiers 1 to 3, then green, then blue. The whole
            // block is 18 tokens.
            for (int i = 0; i < 2; i++)
            {
                evolveCost[i] = new Dictionary<Gem, int>();
                for (int j = 0; j < 3; j++)
                {
                    int value = 0;
                    if (!int.TryParse(tokens[j + tokenCount].Trim(), out value))
                    {
                        Debug.LogError(monsterID.ToString() + " parsing failed at EvolveCost" + (i) + "R" + (j + 1));
                    }
                    else if (value > 0)
                    {
                        Gem gem = new Gem(j + 1, GemColor.Red);
                        evolveCost[i].Add(gem, value);
                    }
                }
                tokenCount += 3;

                for (int j = 0; j < 3; j++)
                {
                    int value = 0;
                    if (!int.TryParse(tokens[j + tokenCount].Trim(), out value))
                    {
                        Debug.LogError(monsterID.ToString() + " parsing failed at EvolveCost" + (i) + "G" + (j + 1));
                    }
                    else if (value > 0)
                    {
                        Gem gem = new Gem(j + 1, GemColor.Green);
                        evolveCost[i].Add(gem, value);
                    }
                }
                tokenCount += 3;

                for (int j = 0; j < 3; j++)
                {
                    int value = 0;
                    if (!int.TryParse(tokens[j + tokenCount].Trim(), out value))
                    {
                        Debug.LogError(monsterID.ToString() + " parsing failed at EvolveCost" + (i) + "B" + (j + 1));
                    }
                    else if (value > 0)
                    {
                        Gem gem = new Gem(j + 1, GemColor.Blue);
                        evolveCost[i].Add(gem, value);
                    }
                }
                tokenCount += 3;
            }

            /// Monster Info

            // Gold
            Currency[] upgradeCostsGold = new Currency[MaxLevel];
            for (int i = 0; i < MaxLevel; i++)
            {
                int goldValue = 0;
                if (!int.TryParse(tokens[i + tokenCount], out goldValue))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at upgradeCostsGold" + i);
                    continue;
                }
                else
                {
                    // Only the first Currency slot is set. A failed parse leaves this level's
                    // entry null.
                    upgradeCostsGold[i] = new Currency(goldValue, 0, 0, 0);
                }
            }
            tokenCount += MaxLevel;

            // Duration
            float[] upgradeDurations = new float[MaxLevel];
            for (int i = 0; i < MaxLevel; i++)
            {
                // Durations are in minutes, as UpgradeMonsterSuccessful adds them with
                // TimeSpan.FromMinutes.
                if (!float.TryParse(tokens[i + tokenCount], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out upgradeDurations[i]))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at upgradeDurations" + i);
                    continue;
                }
            }
            tokenCount += MaxLevel;

            // Bean Rate
            float[] BeanProductionRates = new float[MaxLevel];
            for (int i = 0; i < MaxLevel; i++)
            {
                if (!float.TryParse(tokens[i + tokenCount], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out BeanProductionRates[i]))
                {
                    Debug.LogError(monsterID.ToString() + " parsing failed at BeanProductionRates" + i);
                    continue;
                }
            }

            MonsterInfo info = new MonsterInfo(monsterID, MaxLevel, damageDisplayFactor, EvolutionMaxLevel, StarRequired, evolveCost, upgradeCostsGold, upgradeDurations, unlockLevels, xpreward, BeanProductionRates);
            // Dictionary.Add throws ArgumentException if two rows name the same monster, which
            // stops loading the rest of the file.
            monsterList.Add(monsterID, info);
            allMonsterIDs.Add(monsterID);
            // Seeds level 0 so GetMonsterLevel and the LINQ ownership checks see every loaded
            // monster before the server sync.
            monsterLevels.Add(monsterID, 0);
        }
    }

    /// <summary>
    /// Each entry is a dictionary with "type" holding the enum's int value, "level", "id" holding
    /// the UUID, and an optional "upgraded_at". The indexer writes also create entries for ids
    /// missing from monsterList.
    /// </summary>
    public void SyncMonsterLevels(List<object> monsterStates)
    {
        if (monsterStates == null) return;

        foreach (object monsterState in monsterStates)
        {
            Dictionary<string, object> state = (Dictionary<string, object>)monsterState;
            MonsterID id = (MonsterID)(int.Parse(state["type"].ToString()));
            int level = int.Parse(state["level"].ToString());
            string uuid = state["id"].ToString();

            monsterLevels[id] = level;
            monsterUUIDs[id] = uuid;

            if (state.ContainsKey("upgraded_at") && state["upgraded_at"] != null)
            {
                DateTime upgradedAt = DateTime.Parse(state["upgraded_at"].ToString());
                // Only a time later than the current BusyEndTime takes over. If several monsters
                // report one, the latest becomes the running upgrade and upgradingMonster.
                if (upgradedAt > BusyEndTime)
                {
                    BusyEndTime = upgradedAt;
                    upgradingMonster = id;
                    UpdateTimer();
                }
            }
        }
        // Set before the hatchable list is rebuilt and the delegate fires, so the bean coroutine
        // and any listeners see a synced model.
        monsterSynced = true;
        UpdateHatchableMonsterList();

        if (monsterUpdateDelegate != null) monsterUpdateDelegate();
    }

    /// <summary>
    /// Bean fields are set before the base load runs, so the fired delegate and the later bean loop
    /// start from the server's collected amount and time.
    /// </summary>
    public void LoadBuildingState(int level, DateTime busyUntil, DateTime lastCollected, int collectedAmount, bool hatchedMonsterThisLevel)
    {
        this.lastCollected = lastCollected;
        this.monsterShopBeans = collectedAmount;
        this.hatchedMonsterThisLevel = hatchedMonsterThisLevel;

        LoadBuildingState(level, busyUntil);

        if (monsterShopBeansUpdateDelegate != null) monsterShopBeansUpdateDelegate();
    }

    public void SyncSelectMonsterFromUUID(string UUID)
    {
        // A None result counts as not found, and the selection is left unchanged.
        MonsterID monsterID = GHTool.FindKeyByValue<MonsterID, string>(monsterUUIDs, UUID);
        if (monsterID == MonsterID.None)
        {
            Debug.LogError("Monster UUID not in dictionary!!");
            return;
        }
        selectedMonster = monsterID;
    }

    /// <summary>
    /// Unknown ids log an error and return null. HatchMonster, UpgradeMonster, EvolveMonster and
    /// the callbacks use the result without a null check.
    /// </summary>
    public MonsterInfo GetMonsterInfo(MonsterID monsterID)
    {
        if (monsterList.ContainsKey(monsterID))
        {
            return monsterList[monsterID];
        }
        else
        {
            Debug.LogError("No monster info found for given ID: " + monsterID.ToString());
            return null;
        }
    }

    public int GetMonsterLevel(MonsterID monsterID)
    {
        if (monsterLevels.ContainsKey(monsterID))
        {
            return monsterLevels[monsterID];
        }
        else
        {
            Debug.LogError("No monster level found for given ID: " + monsterID.ToString());
            return 0;
        }
    }

    public string GetMonsterUUID(MonsterID monsterID)
    {
        if (monsterUUIDs.ContainsKey(monsterID))
        {
            return monsterUUIDs[monsterID];
        }
        else
        {
            Debug.LogError("No monster UUID found for given ID: " + monsterID.ToString());
            return null;
        }
    }

    public int GetOwnedMonsterCount()
    {
        // A monster counts as owned only when its level is above 0.
        return monsterLevels.Where(x => x.Value > 0).Count();
    }

    public int GetEvolvedTimesCount()
    {
        int count = 0;
        // Adds up the Evolution values of every loaded monster, owned or not.
        foreach (MonsterID id in allMonsterIDs)
        {
            count += GetMonsterInfo(id).Evolution;
        }
        return count;
    }

    public void HatchMonster(MonsterID monsterID)
    {
        Debug.Log("Hatching " + monsterID.ToString());
        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
        // The request goes out only when CheckCanUpgrade returns 0; any other value means nothing
        // is sent.
        if (monsterInfo.CheckCanUpgrade(true) == 0)
        {
            if (monsterInfo.Level != 0) Debug.LogError("Attempting to hatch monster already hatched!!");
            // The monster ID travels as the sender object, and the callbacks unbox it with
            // (MonsterID)(int) to recover it.
            ServerController.instance.HatchMonster(monsterID, HatchMonsterSuccessful, null, monsterID);
        }
    }

    /// <summary>
    /// Returns true once a request is sent, not once it succeeds. Level 0 buys the monster; a
    /// higher level starts a timed upgrade using its UUID.
    /// </summary>
    public bool UpgradeMonster(MonsterID monsterID)
    {
        Debug.Log("Upgrading" + monsterID);
        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
        if (monsterInfo.CheckCanUpgrade(true) == 0)
        {
            if (monsterInfo.Level == 0)
            {
                ServerController.instance.BuyMonster(monsterID, BuyMonsterSuccessful, null, monsterID);
            }
            else
            {
                ServerController.instance.UpgradeMonster(monsterUUIDs[monsterID], UpgradeMonsterSuccessful, null, monsterID);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    private void HatchMonsterSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        // Set before the list rebuild, so the rebuilt list is empty and no second hatch is offered
        // at this shop level.
        hatchedMonsterThisLevel = true;
        UpdateHatchableMonsterList();

        // Hatching charges, rewards and records the monster the same way a purchase does.
        BuyMonsterSuccessful(iResult, iSenderID); // actual logic for hatching
    }

    private void BuyMonsterSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        MonsterID monsterID = (MonsterID)(int)iSenderID;
        string uuid = (string)iResult["monster_id"];

        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
        // Cost and XP are read before monsterLevels is set to BaseLevel below, so they are the
        // values for the monster's current level.
        PlayerModel.instance.ChargeCurrency(monsterInfo.CurrentUpgradeCost);
        PlayerModel.instance.AddXP(monsterInfo.CurrentUpgradeXPReward);
        monsterList[monsterID] = monsterInfo;
        // A new monster starts at its BaseLevel, not at 1.
        monsterLevels[monsterID] = monsterInfo.BaseLevel;
        monsterUUIDs[monsterID] = uuid;

        PanelModel.instance.CreateMonsterUnlockPanel(monsterID);

        if (monsterUpdateDelegate != null) monsterUpdateDelegate();

        AnalyticsModel.instance.LogItemPurchase(monsterInfo, monsterInfo.CurrentUpgradeCost, PurchaseType.Purchase);
    }

    private void UpgradeMonsterSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        MonsterID monsterID = (MonsterID)(int)iSenderID;
        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);

        DateTime upgradedAt;
        upgradedAt = new DateTime();
        // The server's upgraded_at is used as the upgrade end time. If it cannot be parsed, the
        // end time is the local time plus the level's duration; 90 minutes, for example, ends 1.5
        // hours from now.
        if (DateTime.TryParse(iResult["upgraded_at"].ToString(), out upgradedAt))
        {
            BusyEndTime = upgradedAt;
        }
        else
        {
            BusyEndTime = (GameModel.instance.GetCurrentTime()) + TimeSpan.FromMinutes(monsterInfo.CurrentUpgradeDuration);
        }
        
        // The level does not change here. It only rises when UpgradeItemFinished stores the
        // server's level.
        PlayerModel.instance.ChargeCurrency(monsterInfo.CurrentUpgradeCost);

        // Set before the delegate and UpdateTimer so both see which monster is busy.
        upgradingMonster = monsterID;

        if (monsterUpdateDelegate != null) monsterUpdateDelegate();

        UpdateTimer();

        SoundController.instance.PlaySound(SoundEnum.PurchaseSuccessful);

        AnalyticsModel.instance.LogItemPurchase(monsterInfo, monsterInfo.CurrentUpgradeCost, PurchaseType.Upgrade);
    }

    protected override void UpgradeItemComplete()
    {
        // Cleared in UpgradeItemFinished. CheckItemUpgradeFinished is invoked by name five seconds
        // after the completion request is sent.
        upgradeWaitingToFinish = true;
        ServerController.instance.UpgradeMonsterComplete(monsterUUIDs[upgradingMonster], UpgradeItemFinished, null, null);
        Invoke("CheckItemUpgradeFinished", 5.0f);
    }

    protected override void UpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        upgradeWaitingToFinish = false;

        MonsterInfo monsterInfo = GetMonsterInfo(upgradingMonster);
        if (monsterInfo == null)
        {
            return;
        }

        // XP is added before the new level is stored, so the reward is the one for the level being
        // finished.
        PlayerModel.instance.AddXP(monsterInfo.CurrentUpgradeXPReward);

        monsterLevels[upgradingMonster] = ServerController.GetIntFromResponseData("level", iResult);

        // upgradingMonster is reset only after this call, so listeners still see which monster
        // just finished.
        if (monsterUpdateDelegate != null) monsterUpdateDelegate();

        upgradingMonster = MonsterID.None;

        string text = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(monsterInfo.monsterID), monsterInfo.Level.ToString());
        NotificationModel.instance.ShowText(text, NotificationType.Normal, true);
    }

    public override void InstantUpgradeItemFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        // Here the sender object is the MonsterInfo itself, not a MonsterID as in the other
        // callbacks.
        MonsterInfo monsterInfo = (MonsterInfo)iSenderID;

        // The diamond cost comes from the server response and is charged into the fourth Currency
        // slot.
        int diamondCost = ServerController.GetIntFromResponseData("diamond_cost", iResult);
        PlayerModel.instance.ChargeCurrency(new Currency(0, 0, 0, diamondCost));
        PlayerModel.instance.AddXP(monsterInfo.CurrentUpgradeXPReward);

        monsterLevels[monsterInfo.monsterID] = ServerController.GetIntFromResponseData("level", iResult);
        if (monsterUpdateDelegate != null) monsterUpdateDelegate();

        AnalyticsModel.instance.LogItemPurchase(AnalyticsModel.instance.GetItemString(monsterInfo, PurchaseType.InstantUpgrade), new Currency(0, 0, 0, diamondCost));

        string text = LocalizationModel.GetFinishedUpgradingText(LocalizationModel.instance.GetItemName(monsterInfo.monsterID), monsterInfo.Level.ToString());
        NotificationModel.instance.ShowText(text, NotificationType.Normal, true);
    }

    /////
    /// Monster Shop Building Upgrade
    /////

    public override int LevelToCheckForUnlock
    {
        get
        {
            // The shop's own upgrade unlocks are checked against the academy's level, not the
            // shop's.
            return AcademyModel.instance.Level;
        }
    }

    public override bool UpgradeBuilding()
    {
        if (CheckCanUpgrade(true) == 0)
        {
            ServerController.instance.UpgradeMonsterShop(UpgradeBuildingSuccessful, null, null);
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void UpgradeBuildingComplete()
    {
        base.UpgradeBuildingComplete();
        ServerController.instance.UpgradeMonsterShopComplete(UpgradeBuildingFinished, null, null);
    }

    protected override void UpgradeBuildingFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        // Cleared before the base handler runs, so a hatch is allowed again at the new shop level.
        hatchedMonsterThisLevel = false;
        base.UpgradeBuildingFinished(iResult, iSenderID);
    }

    protected override void InstantUpgradeBuildingFinished(Dictionary<string, object> iResult, object iSenderID)
    {
        // An instant building upgrade resets the one-hatch limit in the same way.
        hatchedMonsterThisLevel = false;
        base.InstantUpgradeBuildingFinished(iResult, iSenderID);
    }

    /////
    /// Battle Related
    /////

    public void SelectMonster(MonsterID selectedMonster)
    {
        // The parameter hides the property of the same name; the property only changes once the
        // server confirms.
        ServerController.instance.SelectMonster(monsterUUIDs[selectedMonster], SelectMonsterSuccessful, null, selectedMonster);
    }

    private void SelectMonsterSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        MonsterID monsterID = (MonsterID)(int)iSenderID;
        // Guards against a None sender, since MonsterID.None marks an empty choice in this model.
        if (monsterID == MonsterID.None)
        {
            Debug.LogError("Selected monster ID is null or 0");
            return;
        }

        selectedMonster = monsterID;
        Debug.Log("Selected monster: " + monsterID.ToString());
        if (monsterUpdateDelegate != null) monsterUpdateDelegate();
    }

    ///////
    /// Evolution
    //////

    public bool EvolveMonster(MonsterID monsterID)
    {
        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
        // The request is sent only when CheckCanEvolve(true) passes; the return value says only
        // whether it was sent.
        if (monsterInfo.CheckCanEvolve(true))
        {
            ServerController.instance.EvolveMonster(monsterUUIDs[monsterID], EvolveMonsterSuccessful, null, monsterID);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void EvolveMonsterSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        MonsterID monsterID = (MonsterID)(int)iSenderID;
        MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
        // Gems and XP are read before the level is overwritten, so they match the stage being
        // left.
        RingShopModel.instance.UseGems(monsterInfo.CurrentEvolveCost);
        PlayerModel.instance.AddXP(monsterInfo.CurrentUpgradeXPReward);
        monsterLevels[monsterID] = ServerController.GetIntFromResponseData("level", iResult);

        // Read after the level update: the new stage's index is the old stage's number as the
        // panels show it (index + 1), so the panel reads from that number to the next.
        PanelModel.instance.CreateMonsterEvolutionPanel(monsterID, monsterInfo.Evolution, monsterInfo.Evolution + 1);
        // The delegate fires after the panel is created, so listeners see the new level.
        if (monsterUpdateDelegate != null) monsterUpdateDelegate();

        // Evolution is logged with an empty currency because it is paid in gems, not currency.
        AnalyticsModel.instance.LogItemPurchase(monsterInfo, new Currency(0, 0, 0, 0), PurchaseType.Evolve);
    }

    public bool CanEvolveMonster()
    {
        // Only owned monsters (level above 0) are checked, and the first one that can evolve
        // returns true.
        List<MonsterID> allHatchedMonsters = monsterLevels.Where(x => x.Value > 0).Select(x => x.Key).ToList();        
        foreach (MonsterID monsterID in allHatchedMonsters)
        {
            MonsterInfo monsterInfo = GetMonsterInfo(monsterID);
            if (monsterInfo.CheckCanEvolve(false))
            {
                return true;
            }
        }
        return false;
    }

    private void BeanProductionRateUpdateHandler()
    {
        beanPerHour = 0;
        foreach (KeyValuePair<MonsterID, MonsterInfo> kv in monsterList)
        {
            // Unowned monsters add nothing. With two owned monsters producing 4 and 6 per hour,
            // for example, beanPerHour becomes 10.
            if (kv.Value.Level < 1) continue;
            beanPerHour += kv.Value.CurrentBeanProductionRate;
        }
    }

    public float GetBeanPerHour()
    {
        return beanPerHour;
    }

    /// <summary>
    /// With 12 beans per hour and 0.5 hours passed, 6 beans are due. If the player holds 90, the
    /// shop holds 8 and capacity is 100, the total would be 104, so only 2 are added.
    /// </summary>
    public void UpdateMonsterShopBeans()
    {
        DateTime currentTime = GameModel.instance.GetCurrentTime();
        TimeSpan timeSinceLastCheck = currentTime - lastCollected;
        float hoursSinceLastCheck = (float)timeSinceLastCheck.TotalHours;

        if (beanPerHour == 0)
        {
            // With no production, the window is reset so idle time never turns into beans later.
            lastCollected = currentTime;
        }
        else
        {
            int beansToAdd = Mathf.FloorToInt(beanPerHour * hoursSinceLastCheck);
            // lastCollected only moves forward when at least one whole bean is due, so fractions
            // of a bean keep building up across the 3-second ticks.
            if (beansToAdd > 0)
            {
                lastCollected = currentTime;
                int finalBeans = PlayerModel.instance.playerCurrency.Beans + monsterShopBeans + beansToAdd;
                if (finalBeans > CurrentBeanCapacity)
                {
                    beansToAdd -= (finalBeans - CurrentBeanCapacity);
                }

                // With the player at 95, the shop at 8 and 6 due, the trim makes beansToAdd -3.
                // The shop drops to 5, and the server is updated once, on the change to full.
                if (beansToAdd <= 0)
                {
                    if (!atFullCapacity)
                    {
                        atFullCapacity = true;
                        monsterShopBeans += beansToAdd;
                        UpdateBeansIfNecessary(monsterShopBeans, false, UpdateBeansSuccessful);
                    }
                }
                else
                {
                    atFullCapacity = false;
                    monsterShopBeans += beansToAdd;

                    if (monsterShopBeansUpdateDelegate != null) monsterShopBeansUpdateDelegate();
                }
            }
        }

        // Each call schedules the next, so one call keeps the loop running every three seconds.
        Invoke("UpdateMonsterShopBeans", 3.0f);
    }

    public void EmptyMonsterShopBeans()
    {
        if (monsterShopBeans > 0)
        {
            // The claim is sent with the current amount, then the local stock is zeroed at once.
            // The success callback then sets it to the server's shop_beans.
            UpdateBeansIfNecessary(monsterShopBeans, true, UpdateBeansSuccessful);
            monsterShopBeans = 0;
        }
    }

    private void UpdateBeansSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        int playerBeans = ServerController.GetIntFromResponseData("player_beans", iResult);
        // Adds the gap between the server's player_beans and the local count, so local matches the
        // server. With 50 locally and 70 on the server, for example, 20 is added.
        int beansDifference = playerBeans - PlayerModel.instance.playerCurrency.Beans;
        PlayerModel.instance.AddCurrency(new Currency(0, beansDifference, 0, 0), true, true);

        monsterShopBeans = ServerController.GetIntFromResponseData("shop_beans", iResult);
        DateTime lastCollectedSavedInServer;
        // If last_collected cannot be parsed, the window restarts at the current time instead.
        if (DateTime.TryParse(iResult["last_collected"].ToString(), out lastCollectedSavedInServer))
        {
            lastCollected = lastCollectedSavedInServer;
        }
        else
        {
            lastCollected = GameModel.instance.GetCurrentTime();
        }

        if (monsterShopBeansUpdateDelegate != null) monsterShopBeansUpdateDelegate();
    }

    public void GotThief()
    {
        // Pushes the current count and takes the server's reply as the new shop and player bean
        // values.
        UpdateBeansIfNecessary(monsterShopBeans, false, UpdateBeansSuccessful);
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // These pushes pass no callback, so the server's reply is not applied locally.
            UpdateBeansIfNecessary(monsterShopBeans, false, null);
        }
    }

    void OnApplicationQuit()
    {
        UpdateBeansIfNecessary(monsterShopBeans, false, null);
    }

    private void UpdateBeansIfNecessary(int iCollectedAmount, bool iClaimCollected, ServerController.ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ServerController.ConnectionFailedDelegate iConnectionFailedHandler = null, object iSender = null)
    {
        // Nothing is sent until both the player and the building are synced; in that case the
        // callback never runs either.
        if (PlayerModel.instance != null && PlayerModel.instance.playerSynced && buildingSynced)
        {
            // The clamp changes only the field; the amount sent is the argument already passed in.
            if (monsterShopBeans < 0)
            {
                monsterShopBeans = 0;
            }
            ServerController.instance.UpdateBeans(iCollectedAmount, iClaimCollected, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSender);
        }
    }

    private void UpdateHatchableMonsterList()
    {
        if (!hatchedMonsterThisLevel)
        {
            hatchableMonsterList = GetHatchableMonsterListAtLevel(Level);
        }
        else
        {
            hatchableMonsterList = new List<MonsterID>();
        }
        

        // The can-hatch bubble on the building is refreshed after every rebuild, including when
        // the list becomes empty.
        MonsterShopBuilding.instance.CheckAndShowCanHatchBubble();
    }

    public List<MonsterID> GetHatchableMonsterListAtLevel(int level)
    {
        // Returns monsters whose BaseUnlockLevel is at most the given level and that are not
        // owned. At level 3, with A unlocking at 1 and owned and B unlocking at 3 and not owned,
        // only B is returned.
        var monstersUnlockableAtLevel = monsterList.Where(x => x.Value.BaseUnlockLevel <= level).Select(x => x.Key).ToList();
        var allHatched = monsterLevels.Where(x => x.Value > 0).Select(x => x.Key).ToList();
        var alreadyHatchedMonsters = allHatched.Intersect(monstersUnlockableAtLevel).ToList();
        var newMonstersToHatch = monstersUnlockableAtLevel.Except(alreadyHatchedMonsters).ToList();
        return newMonstersToHatch;
    }

    private int GetHighestBaseUnlockLevelMonster(List<MonsterID> monsters)
    {
        // The result never goes below 1, so an empty list returns 1.
        int result = 1;
        foreach(MonsterID id in monsters)
        {
            result = Mathf.Max(result, GetMonsterInfo(id).BaseUnlockLevel);
        }
        return result;
    }    
}
