/*
 * Builds the panel for raising an owned monster by one level or, at the top level of its current
 * stage, by one evolution. InitalizePanel stores the MonsterInfo and fills level and damage rows
 * as current, arrow, next. It then either shows gem costs with an evolve button or spawns upgrade
 * and instant purchase buttons from prefabs. UpdateLanguage, called last, sets titles and lays out
 * the harvest row. Button handlers close the panel and pass the stored monster to MonsterShopModel
 * or to MonsterInfo itself, while evolving first checks gems with RingShopModel and asks for
 * confirmation.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterUpgradePanelScript : AlertPanelScript
{
    public tk2dSprite monsterIcon0;
    public tk2dSprite monsterIcon1;
    public tk2dSprite monsterIcon2;
    public SpriteText monsterXPTitle;
    public SpriteText monsterXPAmount;
    public SpriteText monsterHarvestTitle;
    public SpriteText monsterHarvestAmount1;
    public SpriteText monsterHarvestAmount2;
    public GameObject monsterHarvestArrow;
    public SpriteText monsterDamageTitle;
    public SpriteText monsterDamageAmount1;
    public SpriteText monsterDamageAmount2;
    public GameObject monsterDamageArrow;
    public SpriteText levelTitle;
    public SpriteText levelAmount1;
    public SpriteText levelAmount2;
    public GameObject levelArrow;
    /// <summary>
    /// Anchors where the instantiated upgrade and instant buttons are placed and parented.
    /// </summary>
    public Transform instantButton;
    public Transform upgradeButton;
    public GameObject instantButtonPrefab;
    public GameObject upgradeButtonPrefab;
    public GameObject evolveObjects;
    public tk2dButton evolveButton;
    public tk2dSprite evolveIcon;
    public GameObject resource1;
    public GameObject resource2;
    public GameObject resource3;
    public SpriteText evolveButtonText;
    public SpriteText costText;

    /// <summary>
    /// Set in InitalizePanel and read by UpdateLanguage and each button handler.
    /// </summary>
    public MonsterInfo panelMonsterInfo;

    /// <summary>
    /// Gap on each side of a row's arrow; resourceDistX spaces the gem cost slots.
    /// </summary>
    public float arrowWidth = 0.6f;
    public float resourceDistX = 1.85f;

    // Panel
    public void InitalizePanel(MonsterID panelMonsterID)
    {
        MonsterInfo panelMonsterInfo = MonsterShopModel.instance.GetMonsterInfo(panelMonsterID);
        
        // Hide does not stop execution, so return after hiding.
        if (panelMonsterInfo == null)
        {
            Hide();
            return;
        }
        
        if (panelMonsterInfo.Level == panelMonsterInfo.maxLevel)
        {
            Hide();
        }
        
        this.panelMonsterInfo = panelMonsterInfo;
        
        // Icons
        SetImage(panelMonsterInfo);
        
        // XP Amount
        monsterXPAmount.Text = panelMonsterInfo.CurrentUpgradeXPReward.ToString();
        
        // 1 -> 2
        levelAmount1.Text = panelMonsterInfo.Level.ToString();
        // The next level is the current one plus one, so level 4 reads 4 then 5.
        levelAmount2.Text = (panelMonsterInfo.Level + 1).ToString();

        monsterDamageAmount1.Text = panelMonsterInfo.CurrentDisplayDamage.ToString();
        // The damage row compares current damage with the value at the next level.
        monsterDamageAmount2.Text = panelMonsterInfo.GetDisplayDamageAtLevel(panelMonsterInfo.Level + 1).ToString();

        // The arrow goes after the first amount's width plus arrowWidth, and the second amount a
        // further arrowWidth on: an amount at x 0 with width 1.2 and arrowWidth 0.6 puts the arrow
        // at 1.8 and the next value at 2.4. Only x changes.
        float width1 = monsterDamageAmount1.TotalWidth;
        Vector3 localPosition = monsterDamageArrow.transform.localPosition;
        localPosition.x = monsterDamageAmount1.gameObject.transform.localPosition.x + width1 + arrowWidth;
        monsterDamageArrow.transform.localPosition = localPosition;

        localPosition = monsterDamageAmount2.gameObject.transform.localPosition;
        localPosition.x = monsterDamageArrow.transform.localPosition.x + arrowWidth;
        monsterDamageAmount2.gameObject.transform.localPosition = localPosition;
        
        // The level row uses the same layout.
        width1 = levelAmount1.TotalWidth;
        localPosition = levelArrow.transform.localPosition;
        localPosition.x = levelAmount1.gameObject.transform.localPosition.x + width1 + arrowWidth;
        levelArrow.transform.localPosition = localPosition;

        localPosition = levelAmount2.gameObject.transform.localPosition;
        localPosition.x = levelArrow.transform.localPosition.x + arrowWidth;
        levelAmount2.gameObject.transform.localPosition = localPosition;

        // Reaching the current stage's max level with evolutions left switches the panel to evolve
        // mode; UpdateLanguage repeats this test to pick the title, so the two must agree.
        if (panelMonsterInfo.Level == panelMonsterInfo.CurrentEvolutionMaxLevel && panelMonsterInfo.Evolution < MonsterInfo.MaxEvolution)
        {
            //Evolve
            evolveObjects.SetActive(true);

            // Badge for the stage after this one: evolution 0 gives monsterEv2.
            evolveIcon.SetSprite("monsterEv" + (panelMonsterInfo.Evolution + 2));

            // Gem slots are filled and the evolve button wired only when an evolve cost exists.
            if (panelMonsterInfo.CurrentEvolveCost != null)
            {
                // At most three gem entries are copied in enumeration order; empty slots keep
                // count 0.
                Gem[] gemArray = new Gem[3];
                int[] gemCountArray = new int[3];

                int count = 0;

                foreach (KeyValuePair<Gem, int> kvp in panelMonsterInfo.CurrentEvolveCost)
                {
                    if (count < 3)
                    {
                        gemArray[count] = kvp.Key;
                        gemCountArray[count] = kvp.Value;
                        count++;
                    }
                }

                SetGemCount(gemArray[0], gemCountArray[0], gemArray[1], gemCountArray[1], gemArray[2], gemCountArray[2]);

                if (evolveButton != null)
                {
                    evolveButton.ButtonPressedEvent += EvolveButtonHandler;
                    evolveButton.viewCamera = HUD.instance.hudCamera;
                }
            }
        }
        else
        {
            // Normal upgrade: one button charges the upgrade cost over its duration, and one pays
            // diamonds to finish at once.
            evolveObjects.SetActive(false);
            
            //Upgrade
            var purchaseButton = AddButton(upgradeButtonPrefab, upgradeButton);
            if (purchaseButton != null)
            {
                purchaseButton.SetGoldBeanUpgradeCount(panelMonsterInfo.CurrentUpgradeCost, panelMonsterInfo.CurrentUpgradeDuration);
                tk2dButton button = purchaseButton.gameObject.GetComponent<tk2dButton>();
                if (button != null)
                {
                    button.ButtonPressedEvent += UpgradeButtonHandler;
                    button.viewCamera = HUD.instance.hudCamera;
                }
            }
            
            //Instant
            var purchaseButton2 = AddButton(instantButtonPrefab, instantButton);
            if (purchaseButton2 != null)
            {
                // The diamond price comes from Currency.CalculateInstantUpgradeCost on the same
                // cost and duration that the upgrade button shows.
                purchaseButton2.SetDiamondInstantCount(Currency.CalculateInstantUpgradeCost(panelMonsterInfo.CurrentUpgradeCost, panelMonsterInfo.CurrentUpgradeDuration).Diamonds);
                tk2dButton button = purchaseButton2.gameObject.GetComponent<tk2dButton>();
                if (button != null)
                {
                    button.ButtonPressedEvent += InstantButtonHandler;
                    button.viewCamera = HUD.instance.hudCamera;
                }
            }
        }
        UpdateLanguage();
    }

    // Image
    public void SetImage(MonsterInfo panelMonsterInfo)
    {
        // Each icon's sprite name is the monster ID plus its index; visibility then grows with
        // evolution, from one icon at evolution 0 to three at evolution 2. The stage badge is set
        // by InitalizePanel, not here.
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
    }

    // Set Gem Count
    public void SetGemCount(Gem gem1, int count1, Gem gem2, int count2, Gem gem3, int count3)
    {
        // Slot count follows the second and third counts: both nonzero gives three slots, only the
        // second gives two, else one.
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
    /// With resourceDistX 1.85, two slots sit at -0.925 and 0.925, three at -1.85, 0 and 1.85;
    /// unused slots are hidden.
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
    /// Moves along x only; null objects are skipped.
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
    /// The icon sprite name is built from the gem's color and level; the owned count comes from
    /// RingShopModel.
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
    /// count1 is owned and count2 required; holding 2 of 4 shows red "2/4".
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

                // When a PulsateScript is attached, a shortage also stops and restarts its pulse.
                PulsateScript pulsateScript = resourceCount.gameObject.GetComponent<PulsateScript>();
                if (pulsateScript != null)
                {
                    pulsateScript.StopPulsate();
                    pulsateScript.StartPulsate();
                }
            }
            else
            {
                //Enough
                LocalizationModel.instance.SetFont(resourceCount, LocalizationModel.GHFont.BayformanceGrey);
            }

            resourceCount.Text = count1.ToString() + "/" + count2.ToString();
        }
    }

    // Set Button
    PurchaseButtonScript AddButton(GameObject button, Transform buttonTransform)
    {
        // Clones the prefab, moves it to the anchor's world position and parents it there; returns
        // the first PurchaseButtonScript on the clone or its children, or null.
        GameObject buttonObject = (GameObject)Instantiate(button);

        if (buttonObject != null)
        {

            buttonObject.transform.position = buttonTransform.position;
            buttonObject.transform.parent = buttonTransform;

            return buttonObject.GetComponentInChildren<PurchaseButtonScript>();
        }

        return null;
    }

    // Events
    void UpgradeButtonHandler(tk2dButton sender)
    {
        // Closes this panel, then the model upgrades the stored monster.
        SoundController.instance.PlaySound(SoundEnum.TapButton1);

        HideAndDestroyPanel();

        if (panelMonsterInfo != null)
        {
            MonsterShopModel.instance.UpgradeMonster(panelMonsterInfo.monsterID);
        }
    }

    /// <summary>
    /// An affordable evolution opens a confirmation and leaves this panel open until yes is
    /// pressed; otherwise this panel closes and an alert is shown. Both texts fill [XXX] with the
    /// monster's localized title.
    /// </summary>
    void EvolveButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);

        if (panelMonsterInfo != null)
        {
            string monsterTitle = LocalizationModel.instance.GetLocalizedString("MONSTER_TITLE_" + panelMonsterInfo.monsterID.ToString());
            
            if (RingShopModel.instance.CheckGemCost(panelMonsterInfo.CurrentEvolveCost))
            {
                string evolveConfirmationText = LocalizationModel.instance.GetLocalizedString("EVOLVE_CONFIRMATION");
                evolveConfirmationText = GHTool.ReplaceStringInString(evolveConfirmationText, "[XXX]", monsterTitle);

                PanelModel.instance.CreateConfirmationPanel(EvolveYesButtonPressed, null, null, monsterTitle, evolveConfirmationText);
            }
            else
            {
                //Alert cant afford
                HideAndDestroyPanel();

                string cantEvolveText = LocalizationModel.instance.GetLocalizedString("CANNOT_EVOLVE");
                cantEvolveText = GHTool.ReplaceStringInString(cantEvolveText, "[XXX]", monsterTitle);

                PanelModel.instance.CreateAlertPanel(monsterTitle, cantEvolveText);
            }
        }
        else
        {
            HideAndDestroyPanel();
        }
    }

    void EvolveYesButtonPressed(PanelScript iPanelScript)
    {
        // Registered as the confirmation callback only in the branch where panelMonsterInfo was
        // non-null.
        MonsterShopModel.instance.EvolveMonster(panelMonsterInfo.monsterID);
        
        HideAndDestroyPanel();
    }

    void InstantButtonHandler(tk2dButton sender)
    {
        // Closes the panel, then MonsterInfo itself performs the instant upgrade.
        SoundController.instance.PlaySound(SoundEnum.TapButton1);

        HideAndDestroyPanel();

        if (panelMonsterInfo != null)
        {
            panelMonsterInfo.InstantUpgrade();
        }
    }

    // Language
    protected override void UpdateLanguage()
    {
        // Reads panelMonsterInfo, so it must run after InitalizePanel stores it. Titles are scaled
        // to a width of 15 and the evolve label to 5.4.
        LocalizationModel localizationModel = LocalizationModel.instance;

        localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
        localizationModel.SetFont(evolveButtonText, LocalizationModel.GHFont.BayformanceShadow);
        localizationModel.SetFont(costText, LocalizationModel.GHFont.BayformanceGrey);
        localizationModel.SetFontMonsterUpgradeLabel(monsterXPTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFontMonsterUpgradeLabel(monsterDamageTitle, LocalizationModel.GHFont.ConsolasGrey);
        localizationModel.SetFontMonsterUpgradeLabel(monsterHarvestTitle, LocalizationModel.GHFont.ConsolasGrey);

        localizationModel.SetFontMonsterHarvest(monsterHarvestAmount1, LocalizationModel.GHFont.BayformanceGrey);
        localizationModel.SetFontMonsterHarvest(monsterHarvestAmount2, LocalizationModel.GHFont.BayformanceGrey);

        localizationModel.SetFontMonsterUpgradeLabel(levelTitle, LocalizationModel.GHFont.ConsolasGrey);
        
        // Same evolve-mode test as InitalizePanel: evolve mode gets its own title and the cost
        // label, upgrade mode gets the upgrade title.
        if (panelMonsterInfo.Level == panelMonsterInfo.CurrentEvolutionMaxLevel && panelMonsterInfo.Evolution < MonsterInfo.MaxEvolution)
        {
            GHTool.SizeTextToMaxWidth(title, localizationModel.GetLocalizedString("EVOLVE") + ": " + localizationModel.GetItemName(panelMonsterInfo.monsterID), 15.0f);
            GHTool.SizeTextToMaxWidth(evolveButtonText, localizationModel.GetLocalizedString("EVOLVE"), 5.4f);
            costText.Text = localizationModel.GetLocalizedString("COST");
        }
        else
        {
            GHTool.SizeTextToMaxWidth(title, localizationModel.GetLocalizedString("PURCHASE_BUTTON_TYPE_Upgrade") + ": " + localizationModel.GetItemName(panelMonsterInfo.monsterID), 15.0f);
        }
        monsterXPTitle.Text = localizationModel.GetLocalizedString("XP") + ":";
        monsterHarvestTitle.Text = localizationModel.GetLocalizedString("WOOD_HARVET") + ":";

        string localizationString = localizationModel.GetLocalizedString("PER_HOUR");
        monsterHarvestAmount1.Text = GHTool.ReplaceStringInString(localizationString, "[XXX]", panelMonsterInfo.CurrentBeanProductionRate.ToString());

        // The harvest arrow is placed only after the localized text is set, since TotalWidth
        // measures that text; spacing matches the damage row.
        float width1 = monsterHarvestAmount1.TotalWidth;
        Vector3 localPosition = monsterHarvestArrow.transform.localPosition;
        localPosition.x = monsterHarvestAmount1.gameObject.transform.localPosition.x + width1 + arrowWidth;
        monsterHarvestArrow.transform.localPosition = localPosition;

        string localizationString2 = localizationModel.GetLocalizedString("PER_HOUR");
        // The next value is the production rate at the current level plus one.
        monsterHarvestAmount2.Text = GHTool.ReplaceStringInString(localizationString2, "[XXX]", panelMonsterInfo.GetBeanProductionRatesAtLevel(panelMonsterInfo.Level + 1).ToString());

        localPosition = monsterHarvestAmount2.gameObject.transform.localPosition;
        localPosition.x = monsterHarvestArrow.transform.localPosition.x + arrowWidth;
        monsterHarvestAmount2.gameObject.transform.localPosition = localPosition;

        monsterDamageTitle.Text = localizationModel.GetLocalizedString("DAMAGE") + ":";
        levelTitle.Text = localizationModel.GetLocalizedString("LEVEL") + ":";
    }
}
