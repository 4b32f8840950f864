/*
 * Gives upgradables outside the town, such as the academy, weapon and monster info types that
 * GetItemName recognizes, per-level cost, duration, unlock and XP lookups, plus the same
 * eligibility codes that buildings use. Level 0 is treated as not yet owned and is priced at the
 * first usable level, found by scanning upgradeUnlockLevels for the first entry other than -1.
 * Subclasses supply Level, ShopBusy, the instant-upgrade endpoint and its completion handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class for anything that can be upgraded, but not directly in the Town. 
/// Not a buildings, weapons, monsters, etc.
/// </summary>
public abstract class Upgradables
{
    /// <summary>
    /// These tables are indexed by the current level, with entry n for the step from level n to
    /// n+1. BaseLevel skips entries whose unlock level is -1.
    /// </summary>
    protected Currency[] upgradeCosts;
    protected float[] upgradeDurations;
    protected int[] upgradeUnlockLevels;
    protected int[] upgradeXPRewards;

    public abstract int Level { get; }
    public abstract bool ShopBusy { get; }
    public abstract string Name { get; }
    public abstract int LevelToCheckForUnlock { get; }
    public abstract bool Upgrade();

    protected abstract void InstantUpgradeFinished(Dictionary<string, object> iResult, object iSenderID);

    protected abstract ServerController.ServerCallDelegate InstantUpgradeServerEndpoint
    {
        get;
    }

    public int maxLevel { get; protected set; }

    /// <summary>
    /// resource and duration information
    /// </summary>
    public Currency CurrentUpgradeCost
    {
        get
        {
            // Example: with unlock levels -1, -1, 5, … BaseLevel is 3, so at level 0 this returns
            // upgradeCosts[2]. The three getters below follow the same three cases.
            if (Level == 0)
            {
                return upgradeCosts[BaseLevel - 1];
            }
            if (Level == maxLevel)
            {
                return new Currency();
            }
            return upgradeCosts[Level];
        }
    }
    public float CurrentUpgradeDuration
    {
        get
        {
            if (Level == 0)
            {
                return upgradeDurations[BaseLevel - 1];
            }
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
            if (Level == 0)
            {
                return upgradeUnlockLevels[BaseLevel - 1];
            }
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
            if (Level == 0)
            {
                return upgradeXPRewards[BaseLevel - 1];
            }
            if (Level == maxLevel)
            {
                return -1;
            }
            return upgradeXPRewards[Level];
        }
    }

    #region Instant Upgrade
    /// <summary>
    /// Skips every eligibility check and opens the panel directly, passing this object as the
    /// panel's last argument.
    /// </summary>
    public void InstantUpgrade()
    {
        PanelModel.instance.CreateInstantUpgradePanelScript(InstantUpgradeServerEndpoint,
            new ServerController.ConnectionSuccessfulDelegate(InstantUpgradeFinished),
            Currency.CalculateInstantUpgradeCost(CurrentUpgradeCost, CurrentUpgradeDuration),
            GetItemName(), false, AnalyticsModel.instance.GetItemString(this, PurchaseType.InstantUpgrade), this);
    }

    /// <summary>
    /// Uses the same codes as the building version except 32: 0 may upgrade, 4 max level, 8 locked,
    /// 1 shop busy and 16 not enough currency. Only the first failing check, in that order, is
    /// reported.
    /// </summary>
    public int CheckCanUpgrade(bool showMessage = true)
    {
        int returnValue = 0;
        if (Level >= maxLevel)
        {
            if (showMessage)
            {
                string message = LocalizationModel.instance.GetLocalizedString("UPGRADE_MAX_ALERT");
                NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            }
            returnValue |= 4;
        }

        else if (CurrentUpgradeUnlockLevel > LevelToCheckForUnlock)
        {
            if (showMessage)
            {
                string message = LocalizationModel.instance.GetLocalizedString("PLAYER_ALERT3");
                message = GHTool.ReplaceStringInString(message, "[XXX]", CurrentUpgradeUnlockLevel.ToString());
                NotificationModel.instance.ShowText(message, NotificationType.Error, true);
            }
            returnValue |= 8;
        }

        else if (ShopBusy)
        {
            if (showMessage)
            {
                PanelModel.instance.CreateInstantUpgradePanelScript(InstantUpgradeServerEndpoint,
                    new ServerController.ConnectionSuccessfulDelegate(InstantUpgradeFinished),
                    Currency.CalculateInstantUpgradeCost(CurrentUpgradeCost, CurrentUpgradeDuration),
                    GetItemName(), true, AnalyticsModel.instance.GetItemString(this, PurchaseType.InstantUpgrade), 
                    this);
            }
            returnValue |= 1;
        }

        else if (PlayerModel.instance.playerCurrency < CurrentUpgradeCost)
        {
            if (showMessage)
            {
                PanelModel.instance.CreateSpendDiamondPanelScript(Currency.CalculateDiamondCost(PlayerModel.instance.playerCurrency, CurrentUpgradeCost), Upgrade, 
                    AnalyticsModel.instance.GetItemString(this, PurchaseType.Upgrade));
            }
            returnValue |= 16;
        }

        return returnValue;
    }
    #endregion

    /// <summary>
    /// Returns the unlock level of the first entry that isn't -1, or 0 if all are -1; for example,
    /// -1, -1, 5 gives 5.
    /// </summary>
    public int BaseUnlockLevel
    {
        get
        {
            //loop through the unlock level and return the first level that it is unlock for the player;
            for (int i = 0; i < maxLevel; i++)
            {
                if (upgradeUnlockLevels[i] != -1)
                {
                    return upgradeUnlockLevels[i];
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Returns the one-based index of that same entry, or 1 if all are -1; for example, -1, -1, 5
    /// gives 3.
    /// </summary>
    public int BaseLevel
    {
        get
        {
            //loop through the unlock level and return the first level that it is unlock for the player;
            for (int i = 0; i < maxLevel; i++)
            {
                if (upgradeUnlockLevels[i] != -1)
                {
                    return i + 1;
                }
            }
            return 1;
        }
    }

    public string GetItemName()
    {
        string returnValue = string.Empty;

        Type itemType = (this.GetType());
        // Matches exact runtime types only, so a subclass of these types falls through to the
        // "this" placeholder.
        if (itemType == typeof(AcademyInfo))
        {
            AcademyInfo itemInfo = (AcademyInfo)this;
            returnValue = LocalizationModel.instance.GetItemName(itemInfo.academyType);
        }
        else if (itemType == typeof(WeaponInfo))
        {
            WeaponInfo itemInfo = (WeaponInfo)this;
            returnValue = LocalizationModel.instance.GetItemName(itemInfo.weaponID);
        }
        else if (itemType == typeof(MonsterInfo))
        {
            MonsterInfo itemInfo = (MonsterInfo)this;
            returnValue = LocalizationModel.instance.GetItemName(itemInfo.monsterID);
        }
        else
        {
            Debug.LogError("Upgradible Type not defined");
            returnValue = "this";
        }

        return returnValue;
    }
}
