/*
 * Keeps the client-side state of the ring-welding building: gem counts by color and level, the
 * glow stone count, equipped rings keyed by UUID, the ring being welded and the finished ring
 * waiting in the shop slot. The Sync methods and LoadBuildingState fill this state from server
 * data. Player actions (weld, equip, salvage, attach a glow stone) check the state locally, then
 * call ServerController, and the state changes only in the matching Successful callback. A ring
 * moves from weldingRing to gemShopRing when the weld is collected, then into playerRings when
 * equipped, and its effects are applied or removed as it enters or leaves that dictionary. After
 * changes the relevant update delegates fire so listeners can redraw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Weld Assembly

public class RingShopModel : UpgradableBuildings
{
    /// <summary>
    /// Set in Awake; other code and this class's own HasAtLeastOneGem reach the model through it.
    /// </summary>
    public static RingShopModel instance;

    // The CheckCanUpgrade results RingShopBuilding reads (the bits of UpgradableBuildings.CheckCanUpgrade).
    public static class CanUpgradeResult { public const int Yes = 0; public const int AtMaxLevel = 4; public const int LevelLocked = 8; }

    // The only info saved across sessions client side is
    // Which Ring the player is currently welding
    public Ring weldingRing { get; private set; }

    // The glow stone count is loaded with the building state
    private int playerGlowStones;

    // The keys of the gems could make a Vector3 object but this would create large amounts
    // of unnecessary garbage, so instead we make a custom object
    private Dictionary<Gem, int> playerGems = new Dictionary<Gem, int>();

    // What level (index starts at 1) corresponds to what number of rings you can store.
    private int[] ringSlots;

    /// <summary>
    /// Level 0 has no slots; otherwise the count comes from ringSlots[Level - 1], so Level 2 reads
    /// ringSlots[1]. Level must not exceed the number of entries parsed in InitializeBuilding.
    /// </summary>
    public int CurrentRingSlot
    {
        get
        {
            return Level == 0 ? 0 : ringSlots[Level - 1];
        }
    }

    /// <summary>
    /// Uses &gt;= so the shop counts as full at level 0 even with no rings, since CurrentRingSlot
    /// is then 0.
    /// </summary>
    public bool RingSlotFull
    {
        get
        {
            return playerRings.Count >= CurrentRingSlot;
        }
    }


    /// <summary>
    /// Gem levels run from 1 to this value when SyncGems reads counts.
    /// </summary>
    public const int maxGemLevel = 3;
    /// <summary>
    /// The number of gems of one type that a weld consumes; WeldToRing refuses when fewer are held.
    /// </summary>
    public const int ringGemConst = 7;

    // Used by RingMenu to populate the rings in inventory
    private Dictionary<string, Ring> playerRings = new Dictionary<string, Ring>();

    // The ring in01_GEM_Shops is the ring in the slot of the ring gem shop building.  It might not redraw every
    // time there are updates so to prevent visual bugs it is stored here instead of as a property of the panel
    // in which case it has to redraw every time an update
    // The ring in the gem shop is generally where the new weld rings go before you equip them
    public Ring gemShopRing { get; private set; }

    /// <summary>
    /// The unlock check for this building uses the Academy building's level, not this building's
    /// own.
    /// </summary>
    public override int LevelToCheckForUnlock
    {
        get { return AcademyModel.instance.Level; }
    }

    /// <summary>
    /// Weld duration in hours per gem level, indexed by level minus one; filled in Start.
    /// </summary>
    public float[] weldTimes { get; private set; }
    protected override int UpgradingItem
    {
        // Reports 1 while a ring is welding and 0 otherwise.
        get { return weldingRing != null ? 1 : 0; }

    }

    protected override string UpgradingItemName
    {
        get { return LocalizationModel.instance.GetItemName(weldingRing); }
    }

    public System.Action gemCountUpdateDelegate;
    public System.Action glowStoneCountUpdateDelegate;
    public System.Action playerRingsUpdateDelegate;

    /// <summary>
    /// Set by SyncRings; SyncWeldingRingSoon waits for it before looking up the welding ring by
    /// UUID.
    /// </summary>
    bool ringSynced = false;

    protected override ServerController.ServerCallDelegate SpeedUpServerEndpoint
    {
        get {
            return ServerController.instance.SpeedUpRingShop;
        }
    }

    protected override ServerController.ServerCallDelegate InstantUpgradeServerEndpoint
    {
        get {
            return ServerController.instance.UpgradeRingShopInstant;   
        }
    }

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        // Gem level 1 takes 1 hour, level 2 takes 4 and level 3 takes 12.
        weldTimes = new float[]{1f, 4f, 12f};
        base.Start();
    }

    public Dictionary<Gem, int> GetPlayerGems() {
        return playerGems;
    }

    /// <summary>
    /// Overwrites the count of every color and level pair from keys made of the lowercased color
    /// name, an underscore and the level, so a color named Red at level 2 reads key "red_2". A
    /// missing key throws, and each value must parse as an int.
    /// </summary>
    public void SyncGems(Dictionary<string, object> gemDict)
    {
        foreach (GemColor color in System.Enum.GetValues(typeof(GemColor)))
        {
            for (int level = 1; level <= maxGemLevel; level++)
            {
                Gem gem = new Gem(level, color);
                playerGems[gem] = int.Parse(gemDict[color.ToString().ToLowerInvariant() + "_" + level].ToString());
            }
        }
        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
    }

    public void SyncGlowStones(int glowstones)
    {
        playerGlowStones = glowstones;
        if (glowStoneCountUpdateDelegate != null)
        {
            glowStoneCountUpdateDelegate();
        }
    }

    public void SyncRings(List<object> rings)
    {
        // A null list returns early and leaves ringSynced false, so a pending SyncWeldingRingSoon
        // keeps waiting.
        if (rings == null)
        {
            return;
        }
        foreach (object ringObj in rings)
        {
            Dictionary<string, object> ringDict = (Dictionary<string, object>)ringObj;
            string uuid = ringDict["id"].ToString();
            // gem_key holds color and level joined by an underscore; the first letter is
            // uppercased to match the enum name, so "blue_2" gives color Blue and level 2.
            string[] gemColorEtcData = ringDict["gem_key"].ToString().Split('_');
            GemColor gemColor = (GemColor)GHTool.GetEnum(typeof(GemColor), char.ToUpper(gemColorEtcData[0][0]) + gemColorEtcData[0].Substring(1));
            int gemLevel = int.Parse(gemColorEtcData[1]);
            List<RingStat> ringStats = new List<RingStat>();
            // Only stat types whose enum name appears as a key are added; values are rounded and
            // raised to at least 1, so 0.4 becomes 1 and 2.6 becomes 3.
            foreach (RingStatType statType in System.Enum.GetValues(typeof(RingStatType)))
            {
                if (ringDict.ContainsKey(statType.ToString()))
                {
                    ringStats.Add(new RingStat(statType, Mathf.Max(Mathf.RoundToInt(float.Parse(ringDict[statType.ToString()].ToString())), 1)));
                }
            }
            Ring ring = new Ring(uuid, gemLevel, gemColor, ringStats);
            // AddRing uses Dictionary.Add, so a UUID already held throws; syncing the same rings
            // twice without clearing fails.
            AddRing(ring);
            System.DateTime glowstoneExpires = System.DateTime.MinValue;
            // The key must exist; a null value leaves DateTime.MinValue as the expiry.
            if (ringDict["glowstone_expires"] != null)
            {
                glowstoneExpires = System.DateTime.Parse(ringDict["glowstone_expires"].ToString());
            }
            ring.SetGlowstone(glowstoneExpires);
        }
        ringSynced = true;
    }

    /// <summary>
    /// The base call returns the building's attribute strings; one ring slot count per level sits
    /// after an offset of 1 + maxLevel * 6, so with maxLevel 5 the counts are attr[31] to attr[35].
    /// An entry that fails to parse is logged and stays 0.
    /// </summary>
    protected override string[] InitializeBuilding()
    {
        string[] attr = base.InitializeBuilding();
        int MaxJSONLevel = maxLevel;

        // # of ring slots at level
        int[] slots = new int[MaxJSONLevel];

        int slotsOffset = 1 + MaxJSONLevel * 6;

        for (int i = 0; i < MaxJSONLevel; i++)
        {
            if (!int.TryParse(attr[i + slotsOffset], out slots[i]))
            {
                Debug.LogError(buildingID + " parsing failed at RingSlots" + i);
            }
        }

        ringSlots = slots;

        // Set after the slot counts are parsed, so the loop above uses the value held before this
        // line.
        maxLevel = 5;

        return null;
    }


    public void LoadBuildingState(int level, System.DateTime busyUntil, string weldingRing, System.DateTime weldedAt)
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so when rings are
        // already synced the welding ring is placed before the two-argument LoadBuildingState
        // runs.
        StartCoroutine(SyncWeldingRingSoon(weldingRing, weldedAt));
        LoadBuildingState(level, busyUntil);
        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
    }

    /// <summary>
    /// Polls once a second until SyncRings has run, then takes the named ring out of playerRings,
    /// which removes its effects. A weldedAt other than DateTime.MinValue means it is still welding
    /// and sets the end time; MinValue means welding is finished and the ring waits in the shop
    /// slot. A null UUID only fires the rings delegate.
    /// </summary>
    IEnumerator SyncWeldingRingSoon(string weldingRingUUID, System.DateTime weldedAt)
    {
        while (!ringSynced)
        {
            yield return new WaitForSeconds(1);
        }
        if (weldingRingUUID != null)
        {
            // GetRing logs an error and returns null for an unknown UUID, so the slot may be set
            // to null.
            Ring ring = GetRing(weldingRingUUID);
            RemoveRing(weldingRingUUID);
            if (weldedAt != System.DateTime.MinValue)
            {
                weldingRing = ring;
                BusyEndTime = weldedAt;
                Debug.Log("UpgradingItem: " + UpgradingItem);
                UpdateTimer();
            }
            else
            {
                gemShopRing = ring;
            }
            if (gemCountUpdateDelegate != null)
            {
                gemCountUpdateDelegate();
            }
        }
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
    }

    public int GetGemCount(GemColor color, int level)
    {
        return GetGemCount(new Gem(level, color));
    }

    public int GetGemCount(Gem gem)
    {
        // A gem type with no entry counts as zero.
        int count = 0;
        if (playerGems.ContainsKey(gem))
        {
            count = playerGems[gem];
        }
        return count;
    }

    /// <summary>
    /// Creates the entry when the gem type has none yet.
    /// </summary>
    public void AddGem(GemColor color, int level, int count = 1)
    {
        Gem gem = new Gem(level, color);
        if (playerGems.ContainsKey(gem))
        {
            playerGems[gem] += count;
        }
        else
        {
            playerGems[gem] = count;
        }

        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
    }

    // returns true/false for success/failure
    public bool UseGem(Gem gem, int count)
    {
        // On success the count drops and the method returns without firing the gem delegate;
        // UseGems fires it once after all deductions. On failure nothing changes but the delegate
        // still fires.
        if (playerGems.ContainsKey(gem) && playerGems[gem] >= count)
        {
            playerGems[gem] -= count;
            return true;
        }

        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
        return false;
    }

    /// <param name="gem">The key is the type of gem</param>
    /// <param name="value">The value is how many gems of that type are needed</param>
    /// <returns>True if player has sufficient gems</returns>
    public bool CheckGemCost(Dictionary<Gem, int> GemCost)
    {
        Gem gem;
        int count;
        // A missing gem type fails the check even when the required count is 0; an empty cost
        // passes.
        foreach (KeyValuePair<Gem, int> gemPair in GemCost)
        {
            gem = gemPair.Key;

            if (playerGems.TryGetValue(gem, out count))
            {
                if (count < gemPair.Value)
                {
                    // Insufficient gems of THIS type
                    return false;
                }
            }
            else
            {
                // THIS type doesn't exist
                return false;
            }
        }

        // All types are present at sufficient counts
        return true;
    }

    /// <param name="gem">The key is the type of gem</param>
    /// <param name="value">The value is how many gems of that type are needed</param>
    /// <returns>True if purchase successful</returns>
    public bool UseGems(Dictionary<Gem, int> GemCost)
    {
        // Everything is checked before anything is deducted, so a failing cost leaves all counts
        // unchanged.
        if (!CheckGemCost(GemCost))
        {
            return false;
        }

        foreach (KeyValuePair<Gem, int> gemPair in GemCost)
        {
            UseGem(gemPair.Key, gemPair.Value);
        }

        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
        return true;
    }

    /// <summary>
    /// Builds one entry per color and level, ordered by color then level, at index colIdx * 3 +
    /// lvl; the second color at level 3 lands at index 5. Each color is made by casting its
    /// position in the enum list to GemColor.
    /// </summary>
    public Gem[] GetAllGemTypes()
    {
        GemColor[] colors = (GemColor[])System.Enum.GetValues(typeof(GemColor));
        int numOfColors = colors.Length;
        int maxGems = numOfColors * 3;
        Gem[] gems = new Gem[maxGems];
        for (int colIdx = 0; colIdx < numOfColors; colIdx++)
        {
            for (int lvl = 0; lvl < 3; lvl++)
            {
                int idx = colIdx * 3 + lvl;
                if (idx < gems.Length)
                {
                    gems[idx] = new Gem(lvl + 1, (GemColor)colIdx);
                }
            }
        }
        return gems;
    }

    public bool HasAtLeastOneGem()
    {
        bool success = false;
        Gem[] gems = RingShopModel.instance.GetAllGemTypes();
        for (int i = 0; i < gems.Length; i++)
        {
            // Stops at the first gem type with a positive count.
            if (RingShopModel.instance.GetGemCount(gems[i]) > 0)
            {
                success = true;
                break;
            }
        }
        return success;
    }

    public Ring GetRing(string uuid)
    {
        if (playerRings.ContainsKey(uuid))
        {
            return playerRings[uuid];
        }
        else
        {
            Debug.LogError("No Ring found for given UUID: " + uuid);
            return null;
        }
    }

    public Ring[] GetAllRings()
    {
        // Returns a copy of the values in dictionary order, so later changes to playerRings do not
        // alter the array.
        Ring[] rings = new Ring[playerRings.Count];
        playerRings.Values.CopyTo(rings, 0);
        return rings;
    }

    /// <summary>
    /// Refuses while the building is busy, while the shop slot holds a ring, or with fewer than
    /// ringGemConst gems of the type, showing a localized error each time. The indexer throws if
    /// the gem type has no entry. True means only that the request was sent; the gem travels as the
    /// sender ID to WeldRingSuccessful.
    /// </summary>
    public bool WeldToRing(Gem gem)
    {
        if (Busy)
        {
            Debug.Log("the gem shop is busy");
            NotificationModel.instance.ShowText(LocalizationModel.instance.GetLocalizedString("BUILDING_BUSY") + "...", NotificationType.Error);
            return false;
        }
        if (gemShopRing != null)
        {
            Debug.Log("there is already a ring in the gem shop slot");
            NotificationModel.instance.ShowText(LocalizationModel.instance.GetLocalizedString("RING_ALERT1") + ".", NotificationType.Error);
            return false;
        }
        if (playerGems[gem] < ringGemConst)
        {
            Debug.Log("you don't have enough gems of that type");
            NotificationModel.instance.ShowText(LocalizationModel.instance.GetLocalizedString("RING_ALERT2") + ".", NotificationType.Error);
            return false;
        }
        Debug.Log("gem welding calling server");
        ServerController.instance.WeldRing(gem.color, gem.level, WeldRingSuccessful, null, gem);
        return true;
    }

    /// <summary>
    /// Gems are deducted only after the server confirms. The new ring becomes weldingRing and is
    /// not added to playerRings, so it applies no effects until equipped.
    /// </summary>
    public void WeldRingSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        Gem gem = (Gem)iSenderID;
        UseGem(gem, ringGemConst);
        Dictionary<string, object> ringDict = (Dictionary<string, object>)iResult["ring"];
        List<RingStat> ringStats = new List<RingStat>();
        foreach (RingStatType statType in System.Enum.GetValues(typeof(RingStatType)))
        {
            if (ringDict.ContainsKey(statType.ToString()))
            {
                ringStats.Add(new RingStat(statType, Mathf.Max(Mathf.RoundToInt(float.Parse(ringDict[statType.ToString()].ToString())), 1)));
            }
        }
        Ring ring = new Ring(ringDict["id"].ToString(), gem.level, gem.color, ringStats);
        weldingRing = ring;
        System.DateTime weldedAt;
        weldedAt = new System.DateTime();
        if (System.DateTime.TryParse(iResult["welded_at"].ToString(), out weldedAt))
        {
            BusyEndTime = weldedAt;
        }
        else
        {
            // If welded_at does not parse, the end time falls back to the gem level's duration
            // in hours: a level 2 ring ends 4 hours from now.
            BusyEndTime = GameModel.instance.GetCurrentTime() + System.TimeSpan.FromHours(weldTimes[gem.level - 1]);
        }
        UpdateTimer();
        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
        if (buildingUpdateDelegate != null)
        {
            buildingUpdateDelegate();
        }
        if (buildingUpdateDelegate2 != null)
        {
            buildingUpdateDelegate2(false);
        }
        AnalyticsModel.instance.LogWeldRing(ring);
    }

    protected override void UpgradeItemComplete()
    {
        Debug.Log("Ring collecting...");
        // Stays true until CollectRingSuccessful clears it.
        upgradeWaitingToFinish = true;
        ServerController.instance.CollectRing(CollectRingSuccessful, null, null);
        // Failsafe in case server call fails
        Invoke("CheckItemUpgradeFinished", 5);
    }

    /// <summary>
    /// The finished ring waits in the shop slot and is not equipped until EquipRing succeeds.
    /// </summary>
    public void CollectRingSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        upgradeWaitingToFinish = false;
        gemShopRing = weldingRing;
        weldingRing = null;
        string localizedNotificationText = LocalizationModel.GetFinishedWeldingRingText(gemShopRing);
        NotificationModel.instance.ShowText(localizedNotificationText, NotificationType.Normal);
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
    }

    public void SalvageRing(Ring ring)
    {
        ServerController.instance.SalvageRing(ring.UUID, SalvageRingSuccessful, null, ring.UUID);
    }

    /// <summary>
    /// The sender ID is the salvaged ring's UUID. The shop-slot ring is checked first; otherwise an
    /// equipped ring is removed along with its effects, and if the shop slot holds a ring EquipRing
    /// tries to move it into the freed slot. A UUID found in neither place logs and changes
    /// nothing.
    /// </summary>
    public void SalvageRingSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        string ringUUID = (string)iSenderID;
        if (ringUUID != null && playerRings.ContainsKey(ringUUID))
        {
            AnalyticsModel.instance.LogSalvageRing(playerRings[ringUUID]);
        }
        Ring curRing = null;
        if (gemShopRing != null && gemShopRing.UUID == ringUUID)
        {
            curRing = gemShopRing;
            gemShopRing = null;
        }
        else if(playerRings.ContainsKey(ringUUID))
        {
            curRing = playerRings[ringUUID];
            RemoveRing(ringUUID);
            if (gemShopRing != null)
            {
                EquipRing();
            }
        }
        else
        {
            Debug.LogError("Attempt to salve a ring not in inventory nor shop!!!");
            return;
        }

        // Gem and glow stone counts are reloaded from the response rather than adjusted locally;
        // SyncGems already fires the gem delegate, so it fires twice here.
        SyncGems((Dictionary<string, object>)iResult["gems"]);
        playerGlowStones = ServerController.GetIntFromResponseData("glowstones", iResult);
        if (curRing != null)
        {
            StartCoroutine(RingShopPanel.instance.FadeInOutNewGem(curRing));
        }
        if (gemCountUpdateDelegate != null)
        {
            gemCountUpdateDelegate();
        }
        if (glowStoneCountUpdateDelegate != null)
        {
            glowStoneCountUpdateDelegate();
        }
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
    }

    /// <summary>
    /// Refuses when the shop slot is empty or every ring slot is taken; true means only that the
    /// request was sent, and EquipRingSuccessful moves the ring.
    /// </summary>
    public bool EquipRing()
    {
        if (gemShopRing == null)
        {
            Debug.Log("there is no ring in the gem shop");
            return false;
        }
        if (playerRings.Count >= CurrentRingSlot)
        {
            Debug.Log("player already has all ring slots filled");
            return false;
        }
        ServerController.instance.EquipRing(EquipRingSuccessful);
        return true;
    }

    public void EquipRingSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        AddRing(gemShopRing);
        gemShopRing = null;
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
    }

    /// <summary>
    /// Effects are applied as the ring enters playerRings; Dictionary.Add throws on a duplicate
    /// UUID.
    /// </summary>
    private void AddRing(Ring ring)
    {
        playerRings.Add(ring.UUID, ring);
        ring.ApplyEffects();
    }

    /// <summary>
    /// Effects are removed before the ring leaves the dictionary; an unknown UUID is ignored.
    /// </summary>
    private void RemoveRing(string ringUUID)
    {
        if (playerRings.ContainsKey(ringUUID))
        {
            playerRings[ringUUID].RemoveEffects();
            playerRings.Remove(ringUUID);
        }
    }

    /// <summary>
    /// Refuses when the ring already has an active glow stone or the player holds none; true means
    /// only that the request was sent.
    /// </summary>
    public bool AttachGlowStone(Ring ring)
    {
        if (ring.GlowstoneActive)
        {
            Debug.Log("ring already has a glowstone");
            return false;
        }
        if (playerGlowStones < 1)
        {
            Debug.Log("Player does not have glowstone to attach.");
            return false;
        }

        ServerController.instance.AttachGlowstoneToRing(ring.UUID, AttachGlowStoneSuccessful, null, ring.UUID);
        return true;
    }

    public void AttachGlowStoneSuccessful(Dictionary<string, object> iResult, object iSenderID)
    {
        string ringUUID = (string)iSenderID;

        if (ringUUID != null && playerRings.ContainsKey(ringUUID))
        {
            AnalyticsModel.instance.LogSalvageRing(playerRings[ringUUID]);
        }

        if (playerRings.ContainsKey(ringUUID))
        {
            Ring ring = playerRings[ringUUID];
            // The expiry is set locally to three hours after the current game time.
            System.DateTime glowstoneExpires  = GameModel.instance.GetCurrentTime() + System.TimeSpan.FromHours(3);
            ring.AttachGlowStone(glowstoneExpires);
        }
        else
        {
            Debug.LogError("Glowstone ring is not equipped!");
        }
        // The count drops even when the ring was not found among the equipped rings.
        playerGlowStones--;
        if (playerRingsUpdateDelegate != null)
        {
            playerRingsUpdateDelegate();
        }
        if (glowStoneCountUpdateDelegate != null)
        {
            glowStoneCountUpdateDelegate();
        }
    }


    public int GetGlowStoneCount()
    {
        return playerGlowStones;
    }

    public override bool UpgradeBuilding()
    {
        // A result of 0 is CanUpgradeResult.Yes; any other value leaves the building as it is.
        if (CheckCanUpgrade(true) == 0)
        {
            ServerController.instance.UpgradeRingShop(UpgradeBuildingSuccessful);
            return true;
        }
        return false;
    }

    protected override void UpgradeBuildingComplete()
    {
        // The base completion runs first, then the server is told the upgrade finished.
        base.UpgradeBuildingComplete();
        ServerController.instance.UpgradeRingShopComplete(UpgradeBuildingFinished);
    }
}
