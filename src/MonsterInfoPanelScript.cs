/*
 * Fills an alert panel describing one monster: its icons by evolution stage, damage with any ring
 * bonus, harvest rate, star requirement, level, and either an unlock hint, an evolution hint or a
 * hatch button. InitalizePanel reads MonsterShopModel data once. It takes the unowned path for
 * level 0 monsters and the owned path otherwise, and lays out gem costs for the current evolution.
 * It ends by calling UpdateLanguage, which rewrites the localized strings from the stored monster
 * ID and hatching flag. Gem costs are compared against counts held by RingShopModel, and the hatch
 * button hands the stored ID back to MonsterShopModel.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterInfoPanelScript : AlertPanelScript
{
    public tk2dSprite monsterIcon0;
    public tk2dSprite monsterIcon1;
    public tk2dSprite monsterIcon2;
    public tk2dSprite evolveIcon;
    public SpriteText monsterName;
    public SpriteText monsterEvolve;
    public SpriteText monsterDamageTitle;
    public SpriteText monsterDamageAmount;
    public SpriteText monsterDamageRingBonus;
    public SpriteText monsterHarvestTitle;
    public SpriteText monsterHarvestAmount;
    public SpriteText monsterStarRequirementTitle;
    public SpriteText monsterStarRequirementAmount;
    public SpriteText unlockDescription;
    public SpriteText monsterLevelTitle;
    public SpriteText monsterLevel;
    public GameObject evolveCost;
    public GameObject resource1;
    public GameObject resource2;
    public GameObject resource3;
    public tk2dButton hatchButton;

    /// <summary>
    /// Tint for a locked monster's first icon: alpha becomes 0.43 and red, green and blue each
    /// become 0.4375, which dims and greys the sprite.
    /// </summary>
    public float lockedAlpha = 0.43f;
    public float lockedBlack = 0.4375f;

    /// <summary>
    /// Gap added after the damage amount's measured width before the ring bonus text begins.
    /// </summary>
    public float textOffset = 0.15f;
    /// <summary>
    /// Spacing between gem cost slots; SetNumResources uses it to centre one, two or three slots.
    /// </summary>
    public float resourceDistX = 1.9f;

    /// <summary>
    /// Kept so UpdateLanguage and the hatch handler can look the monster up again after
    /// InitalizePanel returns.
    /// </summary>
    MonsterID panelMonsterID;
    /// <summary>
    /// When true, UpdateLanguage leaves the unlock text empty instead of saying where the monster
    /// unlocks.
    /// </summary>
    bool isHatching;

    public void InitalizePanel(MonsterID panelMonsterID, bool hatching)
    {
        this.panelMonsterID = panelMonsterID;
        
        isHatching = hatching;

        MonsterInfo panelMonsterInfo = MonsterShopModel.instance.GetMonsterInfo(panelMonsterID);

        if (panelMonsterID == MonsterID.None)
        {
            Hide();
        }
        
        if (hatchButton != null)
        {
            // The button reports presses to HatchButtonHandler and tests touches through the HUD
            // camera.
            hatchButton.ButtonPressedEvent += HatchButtonHandler;
            hatchButton.viewCamera = HUD.instance.hudCamera;
        }

        LocalizationModel localizationModel = LocalizationModel.instance;

        // Fonts are assigned here, ahead of the text and the TotalWidth measurement further down.
        localizationModel.SetFont(monsterDamageAmount, LocalizationModel.GHFont.BayformanceGrey);
        localizationModel.SetFont(monsterDamageRingBonus, LocalizationModel.GHFont.BayformanceShadow, true);

        // A zero bonus means no ring adds monster damage, so the bonus label is blanked and not
        // repositioned; a bonus of 5 shows " + 5".
        float ringBonus = PlayerModel.instance.GetRingBonus(RingStatType.MonsterDamage);

        if (ringBonus != 0)
        {
            monsterDamageRingBonus.Text = " + " + PlayerModel.instance.GetRingBonus(RingStatType.MonsterDamage).ToString();
        }
        else
        {
            monsterDamageRingBonus.Text = string.Empty;
        }

        SetImage(panelMonsterInfo);
        
        // Level 0 is the unowned case: stats come from BaseLevel, the star requirement is the one
        // for evolution 0, and no evolution cost is shown.
        if (panelMonsterInfo.Level == 0)
        {
            evolveCost.SetActive(false);
            
            float displayDamage = panelMonsterInfo.GetDisplayDamageAtLevel(panelMonsterInfo.BaseLevel);
            monsterDamageAmount.Text = displayDamage.ToString();

            if (ringBonus != 0)
            {
                // Places the bonus just right of the amount: with the amount at x 1.0, a
                // TotalWidth of 0.8 and textOffset 0.15, the bonus moves to x 1.95 and keeps its y
                // and z.
                float displayDamageWidth = monsterDamageAmount.TotalWidth + textOffset;
                float mountInfoXPosition = monsterDamageAmount.gameObject.transform.localPosition.x + displayDamageWidth;
                monsterDamageRingBonus.gameObject.transform.localPosition = new Vector3(mountInfoXPosition,
                                                                                          monsterDamageRingBonus.gameObject.transform.localPosition.y,
                                                                                          monsterDamageRingBonus.gameObject.transform.localPosition.z);
            }

            //Harvest Amount
            monsterHarvestAmount.Text = panelMonsterInfo.GetBeanProductionRatesAtLevel(panelMonsterInfo.BaseLevel).ToString() + "/hour";

            //Evolution
            monsterStarRequirementAmount.Text = panelMonsterInfo.GetStarRequirementAtEvolution(0).ToString();
            unlockDescription.Text = string.Empty;
            
            // While hatching, the hatch button is offered and the icon keeps its tint; otherwise
            // the button is hidden and the first icon is greyed as locked.
            if(hatching)
            {
                unlockDescription.Text = string.Empty;
                
                hatchButton.gameObject.SetActive(true);
            }
            else
            {
                hatchButton.gameObject.SetActive(false);
                
                SetMonsterLocked();
            }
        }
        else
        {
            // Damage
            float displayDamage = panelMonsterInfo.CurrentDisplayDamage;
            monsterDamageAmount.Text = displayDamage.ToString();

            if (ringBonus != 0)
            {
                float displayDamageWidth = monsterDamageAmount.TotalWidth + textOffset;
                float mountInfoXPosition = monsterDamageAmount.gameObject.transform.localPosition.x + displayDamageWidth;
                monsterDamageRingBonus.gameObject.transform.localPosition = new Vector3(mountInfoXPosition,
                                                                                          monsterDamageRingBonus.gameObject.transform.localPosition.y,
                                                                                          monsterDamageRingBonus.gameObject.transform.localPosition.z);
            }

            // Owned monsters have nothing to hatch.
            hatchButton.gameObject.SetActive(false);
            
            //Harvest Amount
            monsterHarvestAmount.Text = panelMonsterInfo.CurrentBeanProductionRate.ToString() + "/hour";

            //Evolution
            monsterStarRequirementAmount.Text = panelMonsterInfo.CurrentEvolutionStarRequired.ToString();
            unlockDescription.Text = string.Empty;
            
            // Sets the first icon back to white, undoing any locked tint.
            SetMonsterUnlocked();

            //Evolution Cost
            Dictionary<Gem, int> monsterEvoCost = panelMonsterInfo.GetEvolutionCostAtEvolution(panelMonsterInfo.Evolution);

            if (monsterEvoCost != null)
            {
                evolveCost.SetActive(true);

                // Copies at most three gem entries in the dictionary's enumeration order; unfilled
                // slots keep count 0, which SetGemCount treats as absent. A two-entry cost leaves
                // slot three at 0 and shows two slots.
                Gem[] gemArray = new Gem[3];
                int[] gemCountArray = new int[3];

                int count = 0;

                foreach (KeyValuePair<Gem, int> kvp in monsterEvoCost)
                {
                    if (count < 3)
                    {
                        gemArray[count] = kvp.Key;
                        gemCountArray[count] = kvp.Value;
                        count++;
                    }
                }

                SetGemCount(gemArray[0], gemCountArray[0], gemArray[1], gemCountArray[1], gemArray[2], gemCountArray[2]);
            }
            else
            {
                evolveCost.SetActive(false);
            }
        }

        // Runs last because it overwrites the harvest text and unlock description set above with
        // localized versions.
        UpdateLanguage();
    }

    /// <summary>
    /// Points each present icon at the sprite named by the monster ID plus 0, 1 or 2, then shows
    /// one icon per stage reached: evolution 1 shows icons 0 and 1. Evolution values other than 0,
    /// 1 or 2 leave visibility unchanged. The stage badge uses "monsterEv" plus evolution plus one,
    /// so evolution 0 gives monsterEv1.
    /// </summary>
    public void SetImage(MonsterInfo panelMonsterInfo)
    {
        if (monsterIcon0 != null)
        {
            int spriteId = monsterIcon0.GetSpriteIdByName(panelMonsterInfo.monsterID.ToString() + "0");
            monsterIcon0.spriteId = spriteId;
        }

        if (monsterIcon1 != null)
        {
            int spriteId = monsterIcon1.GetSpriteIdByName(panelMonsterInfo.monsterID + "1");
            monsterIcon1.spriteId = spriteId;
        }

        if (monsterIcon2 != null)
        {
            int spriteId = monsterIcon2.GetSpriteIdByName(panelMonsterInfo.monsterID + "2");
            monsterIcon2.spriteId = spriteId;
        }

        if (panelMonsterInfo.Evolution == 0)
        {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(false);
            monsterIcon2.gameObject.SetActive(false);
        }
        else if (panelMonsterInfo.Evolution == 1)
        {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(true);
            monsterIcon2.gameObject.SetActive(false);
        }
        else if (panelMonsterInfo.Evolution == 2)
        {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(true);
            monsterIcon2.gameObject.SetActive(true);
        }

        evolveIcon.SetSprite("monsterEv" + (panelMonsterInfo.Evolution + 1));
    }

    /// <summary>
    /// Only the first icon is tinted; all four channels are replaced with lockedBlack and
    /// lockedAlpha.
    /// </summary>
    public void SetMonsterLocked()
    {
        if (monsterIcon0 != null)
        {
            Color color = monsterIcon0.color;
            color.a = lockedAlpha;
            color.r = lockedBlack;
            color.g = lockedBlack;
            color.b = lockedBlack;
            monsterIcon0.color = color;
        }
    }

    public void SetMonsterUnlocked()
    {
        if (monsterIcon0 != null)
        {
            monsterIcon0.color = Color.white;
        }
    }

    /// <summary>
    /// Hatches the stored monster through the model, then closes the hatch panel and this one.
    /// </summary>
    public void HatchButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        
        MonsterShopModel.instance.HatchMonster(panelMonsterID);
        
        MonsterHatchPanel.instance.ClosePanel();
        HideAndDestroyPanel();
    }

    /// <summary>
    /// Picks the slot count from the counts alone: nonzero second and third counts give three
    /// slots, a nonzero second count alone gives two, otherwise one. The first slot is filled in
    /// every case, even with count 0.
    /// </summary>
    public void SetGemCount(Gem gem1, int count1, Gem gem2, int count2, Gem gem3, int count3)
    {
        setGemCost(gem1, count1, resource1);

        if (count2 != 0 && count3 != 0)
        {
            setGemCost(gem2, count2, resource2);
            setGemCost(gem3, count3, resource3);

            SetNumResources(3);
        }
        else if (count2 != 0)
        {
            setGemCost(gem2, count2, resource2);

            SetNumResources(2);
        }
        else
        {
            SetNumResources(1);
        }
    }

    /// <summary>
    /// Swaps the slot's icon to the sprite built from the gem's color and level, then compares the
    /// player's stock from RingShopModel with the required count.
    /// </summary>
    private void setGemCost(Gem gem, int count, GameObject resource)
    {
        tk2dSprite gemSprite = resource.GetComponentInChildren<tk2dSprite>();

        if (gemSprite != null)
        {
            int spriteId = gemSprite.GetSpriteIdByName("Gem" + gem.color.ToString() + gem.level.ToString() + "Icon");
            gemSprite.spriteId = spriteId;
        }

        int count2 = RingShopModel.instance.GetGemCount(gem);

        SetResourceCost(count2, count, resource);
    }

    /// <summary>
    /// count1 is what the player holds and count2 what is required; holding fewer turns the text
    /// red. Holding 3 of 5 shows red "3/5", holding 5 of 5 shows grey "5/5".
    /// </summary>
    private void SetResourceCost(int count1, int count2, GameObject resource)
    {
        SpriteText resourceCount = resource.GetComponentInChildren<SpriteText>();

        if (resourceCount != null)
        {
            if (count1 < count2)
            {
                //Not Enough
                LocalizationModel.instance.SetFont(resourceCount, LocalizationModel.GHFont.BayformanceRed);
            }
            else
            {
                //Enough
                LocalizationModel.instance.SetFont(resourceCount, LocalizationModel.GHFont.BayformanceGrey);
            }

            resourceCount.Text = count1.ToString() + "/" + count2.ToString();
        }
    }

    /// <summary>
    /// Centres the visible slots on x 0 and hides unused ones. With resourceDistX 1.9, two slots
    /// sit at -0.95 and 0.95, three at -1.9, 0 and 1.9.
    /// </summary>
    protected void SetNumResources(int numResources)
    {
        if (numResources == 1)
        {
            SetXPosition(resource1, 0);

            if (resource2 != null)
            {
                resource2.SetActive(false);
            }

            if (resource3 != null)
            {
                resource3.SetActive(false);
            }
        }
        else if (numResources == 2)
        {
            SetXPosition(resource1, -resourceDistX * 0.5f);
            SetXPosition(resource2, resourceDistX * 0.5f);

            if (resource3 != null)
            {
                resource3.SetActive(false);
            }
        }
        else if (numResources == 3)
        {
            SetXPosition(resource1, -resourceDistX);
            SetXPosition(resource2, 0);
            SetXPosition(resource3, resourceDistX);
        }
    }

    /// <summary>
    /// Changes only x, keeping y and z; a null object is ignored.
    /// </summary>
    private void SetXPosition(GameObject moveGameObject, float xPos)
    {
        if (moveGameObject != null)
        {
            Vector3 localPosition = moveGameObject.transform.localPosition;
            localPosition.x = xPos;
            moveGameObject.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Rebuilds the localized labels from panelMonsterID and isHatching, so both must be set before
    /// it runs. The monster is fetched from the model again rather than passed in.
    /// </summary>
    protected override void UpdateLanguage()
    {
        LocalizationModel localizationModel = LocalizationModel.instance;

        MonsterInfo monsterInfo = MonsterShopModel.instance.GetMonsterInfo(panelMonsterID);

        localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
        localizationModel.SetFontMonsterInfoDescription(description, LocalizationModel.GHFont.ConsolasGrey, panelMonsterID);
        localizationModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas);
        localizationModel.SetFont(monsterEvolve, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(monsterDamageTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(monsterHarvestTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(monsterStarRequirementTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(unlockDescription, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(monsterLevelTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFont(monsterLevel, LocalizationModel.GHFont.BayformanceGrey);
        localizationModel.SetFont(monsterHarvestAmount, LocalizationModel.GHFont.BayformanceGrey);

        //Title
        title.Text = localizationModel.GetItemName(panelMonsterID);
        description.Text = localizationModel.GetLocalizedString("MONSTER_DESCRIPTION_" + panelMonsterID.ToString());
        // The hatch label is scaled to fit a width of 3.7.
        GHTool.SizeTextToMaxWidth(yesButtonText, localizationModel.GetLocalizedString("HATCH"), 3.7f);
        // The evolve label counts stages from one, so evolution 0 reads as EVOLVE followed by 1.
        monsterEvolve.Text = localizationModel.GetLocalizedString("EVOLVE") + (monsterInfo.Evolution + 1).ToString();
        monsterDamageTitle.Text = localizationModel.GetLocalizedString("DAMAGE") + ":";
        monsterHarvestTitle.Text = localizationModel.GetLocalizedString("WOOD_HARVET") + ":";
        monsterStarRequirementTitle.Text = localizationModel.GetLocalizedString("STAR_REQUIREMENT") + ":";

        string unlockDescriptionString = string.Empty;

        // Three cases: hatching shows nothing, an unowned monster shows where it unlocks, and an
        // owned one shows the level needed for its next evolution.
        if (isHatching)
        {
            //Hatching Description
            unlockDescriptionString = string.Empty;
        }
        else if (monsterInfo.Level == 0 && !isHatching)
        {
            //Unlock at Monster Shop
            string unlockString = localizationModel.GetLocalizedString("UNLOCK_AT_MONSTER_SHOP");

            // Shows whichever requirement is higher: CurrentUpgradeUnlockLevel 7 against
            // LevelToCheckForUnlock 4 shows 7, while 3 against 4 shows 4 plus one, which is 5.
            if (monsterInfo.CurrentUpgradeUnlockLevel > monsterInfo.LevelToCheckForUnlock)
            {
                unlockString = GHTool.ReplaceStringInString(unlockString, "[XXX]", monsterInfo.CurrentUpgradeUnlockLevel.ToString());
            }
            else
            {
                unlockString = GHTool.ReplaceStringInString(unlockString, "[XXX]", (monsterInfo.LevelToCheckForUnlock + 1).ToString());
            }

            unlockDescriptionString = unlockString;
        }
        else
        {
            localizationModel.SetFontMonsterEvolution(unlockDescription, LocalizationModel.GHFont.ConsolasGrey);

            //Building Level Needed For Evolution
            if (monsterInfo.Evolution == 0)
            {
                // Evolution 0 fills [XXX] with 10 and evolution 1 with 20; any higher evolution
                // shows the max text.
                unlockDescriptionString = LocalizationModel.instance.GetLocalizedString("MONSTER_EVOLVE_AT");
                unlockDescriptionString = GHTool.ReplaceStringInString(unlockDescriptionString, "[XXX]", "10");
            }
            else if (monsterInfo.Evolution == 1)
            {
                unlockDescriptionString = LocalizationModel.instance.GetLocalizedString("MONSTER_EVOLVE_AT");
                unlockDescriptionString = GHTool.ReplaceStringInString(unlockDescriptionString, "[XXX]", "20");
            }
            else
            {
                unlockDescriptionString = LocalizationModel.instance.GetLocalizedString("MONSTER_EVOLVE_MAX");
            }
        }

        unlockDescription.Text = unlockDescriptionString;

        //Harvest Format
        float harvestAmount = 0;

        // Unowned monsters show the BaseLevel rate and owned ones the current rate, matching
        // InitalizePanel.
        if (monsterInfo.Level == 0)
        {
            harvestAmount = monsterInfo.GetBeanProductionRatesAtLevel(monsterInfo.BaseLevel);
        }
        else
        {
            harvestAmount = monsterInfo.CurrentBeanProductionRate;
        }

        // The level row stays blank until the monster is owned.
        if (monsterInfo.Level == 0)
        {
            monsterLevelTitle.Text = string.Empty;
            monsterLevel.Text = string.Empty;
        }
        else
        {
            monsterLevelTitle.Text = localizationModel.GetLocalizedString("LEVEL") + ":";
            monsterLevel.Text = monsterInfo.Level.ToString();
        }

        string localizationString = localizationModel.GetLocalizedString("PER_HOUR");
        // Replaces the plain "/hour" text written in InitalizePanel with the localized PER_HOUR
        // pattern.
        monsterHarvestAmount.Text = GHTool.ReplaceStringInString(localizationString, "[XXX]", harvestAmount.ToString());
    }
}
