/*
 * Drives the weapon shop screen. LoadPanel creates one shop button per slot transform, hands out
 * WeaponShopModel.allWeaponIDs in order, and wires the info, select and upgrade action buttons.
 * Tapping a weapon stores it in selectedWeapon and pops the action buttons up next to it; the
 * action handlers and Hide clear selectedWeapon and shrink them away again. Weapon choices build
 * up per type in newSelectedWeapons and are only passed to WeaponShopModel.SelectWeapons in Hide.
 * Model and language delegates, subscribed in Start and removed in OnDestroy, refresh the title,
 * the new-weapon marks and the upgrade timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponShopPanel : TownPanel
{

    /// <summary>
    /// Set in Awake, so it refers to the last panel that woke.
    /// </summary>
    public static WeaponShopPanel instance;
    public GameObject weaponButtonGOs;
    public Transform[] weaponButtonTransforms;
    public GameObject weaponButtonPrefab;
    /// <summary>
    /// Weapon whose action buttons are shown; None means the popup is closed or closing.
    /// </summary>
    public WeaponID selectedWeapon = WeaponID.None;
    /// <summary>
    /// Pending choice per weapon type. It is null until the first Select press, and Hide sends it
    /// to the model and sets it back to null. IsWeaponSelected checks it before the model's saved
    /// choices.
    /// </summary>
    public Dictionary<WeaponType, WeaponID> newSelectedWeapons;
    /// <summary>
    /// Maps weapon IDs to their buttons for targeted refreshes. Every empty slot writes the None
    /// key, so that key holds only the last empty slot.
    /// </summary>
    public Dictionary<WeaponID, WeaponShopButton> weaponShopButtonDictionary;
    public SpriteText StrongProjectileTitle;
    public SpriteText WeakProjectileTitle;
    public SpriteText TrapsTitle;
    public SpriteText MeleeBoostsTitle;
    public SpriteText SpecialTitle;

    public GameObject weaponTimer;

    /// <summary>
    /// When PlayerModel has a list, Start uses that same list object, so adds and removes here also
    /// change it.
    /// </summary>
    public List<WeaponID> newWeapons;

    /// <summary>
    /// Parent of the info, select and upgrade buttons. It is moved onto the tapped weapon and
    /// scaled between buttonsInitialScale and 0.7.
    /// </summary>
    public GameObject weaponButtons;
    public tk2dButton infoButton;
    public tk2dButton selectButton;
    public tk2dButton upgradeButton;
    public tk2dSprite upgradeButtonSprite;
    public Vector3 buttonsInitialScale = Vector3.zero;
    public float buttonsGrowTime = 0.2f;
    /// <summary>
    /// Horizontal offset for the upgrade button; the info button gets the negated value. The "In"
    /// value is used when the select button is hidden for an unbought weapon, giving x = 2.0 and
    /// -2.0 with these defaults.
    /// </summary>
    public float buttonXposIn = 2.0f;
    public float buttonXposOut = 3.52f;
    /// <summary>
    /// Greyed-out tint: RGB 0.4375 at alpha 0.43.
    /// </summary>
    public float lockedAlpha = 0.43f;
    public float lockedBlack = 0.4375f;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Every subscription here is removed again in OnDestroy, so the models never call back
        // into a destroyed panel.
        LocalizationModel.languageChangedDelegate += UpdateLanguage;
        WeaponShopModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
        WeaponShopModel.instance.buildingUpdateDelegate += BuildingUpdateHandler;
        WeaponShopModel.instance.buildingUpdateDelegate2 += WeaponShopUpdateHandler;
        // Only filled in when nothing was assigned beforehand.
        if (newWeapons == null)
        {
            if (PlayerModel.instance.newWeapons != null)
            {
                newWeapons = PlayerModel.instance.newWeapons;
            } else
            {
                newWeapons = new List<WeaponID>();
            }
        }

        // CreateWeaponButton writes into this dictionary, so it must exist before LoadPanel builds
        // the buttons.
        weaponShopButtonDictionary = new Dictionary<WeaponID, WeaponShopButton>();
        UpdateLanguage();
        
    }

    void OnDestroy()
    {
        LocalizationModel.languageChangedDelegate -= UpdateLanguage;
        WeaponShopModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
        WeaponShopModel.instance.buildingUpdateDelegate -= BuildingUpdateHandler;
        WeaponShopModel.instance.buildingUpdateDelegate2 -= WeaponShopUpdateHandler;
    }

    public override void LoadPanel()
    {
        // Returns early when loaded is already set, so buttons and handlers are not added a second
        // time.
        if (loaded) return;
        base.LoadPanel();
        if (weaponButtonGOs != null)
        {
            List<WeaponID> allWeaponIDs = WeaponShopModel.instance.allWeaponIDs;
            int countAllWeapons = allWeaponIDs.Count;
            int index = 0;
            // Uses Camera.main unless the HUD has a camera. The three action buttons are only
            // hooked up when that HUD camera exists.
            Camera useCam = Camera.main;

            if (HUD.instance != null && HUD.instance.hudCamera != null)
            {
                useCam = HUD.instance.hudCamera;
                if (infoButton != null)
                {
                    infoButton.ButtonPressedEvent += InfoButtonHandler;
                    infoButton.viewCamera = useCam;
                }
                if (selectButton != null)
                {
                    selectButton.ButtonPressedEvent += SelectButtonHandler;
                    selectButton.viewCamera = useCam;
                }
                if (upgradeButton != null)
                {
                    upgradeButton.ButtonPressedEvent += UpgradeButtonHandler;
                    upgradeButton.viewCamera = useCam;
                }
                
            }
            
            // Slots are filled in array order, and null transforms use up no weapon. Example: with
            // 3 weapons and slots [A, null, B, C, D], A, B and C get weapons 0 to 2 and D gets
            // None.
            foreach (Transform thisTransform in weaponButtonTransforms)
            {
                if (thisTransform != null)
                {
                    if (index < countAllWeapons)
                    {

                        CreateWeaponButton(thisTransform, allWeaponIDs[index], useCam);

                        index++;
                    }
                    else
                    {
                        CreateWeaponButton(thisTransform, WeaponID.None, useCam);

                    }
                }
            }
        }
        // Runs after the buttons exist, because setTimerToWeapon searches the child buttons to
        // place the timer.
        LoadTimer();
    }

    void CreateWeaponButton(Transform buttonTransform, WeaponID buttonWeaponID, Camera hudCamera)
    {
        GameObject newButtonGO = (GameObject)Instantiate(weaponButtonPrefab);
        if (newButtonGO != null)
        {
            // The world position is set before parenting; Unity keeps the world position when the
            // parent changes, so the button stays on the slot.
            newButtonGO.transform.position = buttonTransform.position;
            newButtonGO.transform.parent = buttonTransform;

            WeaponShopButton weaponButtonScript = newButtonGO.GetComponentInChildren<WeaponShopButton>();
            if (weaponButtonScript != null)
            {
                weaponButtonScript.SetWeaponID(buttonWeaponID);
                // Later refreshes (selection changes, newly unlocked weapons) look buttons up here
                // by weapon ID.
                weaponShopButtonDictionary[buttonWeaponID] = weaponButtonScript;
            }

            tk2dButton thisButton = newButtonGO.GetComponent<tk2dButton>();
            if (thisButton != null)
            {
                thisButton.ButtonPressedEvent += WeaponButtonHandler;
                thisButton.viewCamera = hudCamera;
            }
            
        }
    }

    /// <summary>
    /// Possible outcomes: an empty slot is ignored; tapping the open weapon again closes the popup;
    /// a weapon above the shop level opens its info panel; any other weapon becomes selected and
    /// the popup moves onto it.
    /// </summary>
    void WeaponButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        WeaponID thisWeaponID = WeaponID.None;
        WeaponShopButton weaponButtonScript = sender.gameObject.GetComponent<WeaponShopButton>();
        if (weaponButtonScript != null)
        {
            thisWeaponID = weaponButtonScript.buttonWeaponID;
        }

        // A slot without a script, or an empty slot, does nothing beyond the tap sound.
        if (thisWeaponID == WeaponID.None) return;
        if (thisWeaponID == selectedWeapon)
        {
            selectedWeapon = WeaponID.None;
            if (weaponButtons != null)
            {
                StartCoroutine(ShrinkButtons(weaponButtons));
            }
            
        }
        else
        {
            // Opening a weapon clears its "new" mark and redraws its button. The script is
            // non-null here because the ID came from it.
            if (newWeapons.Contains(thisWeaponID))
            {
                newWeapons.Remove(thisWeaponID);
                weaponButtonScript.SetUpWeaponButton();
            }
            WeaponInfo thisWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(thisWeaponID);
            if (thisWeaponInfo != null)
            {
                // Example: BaseUnlockLevel 3 with shop Level 2 opens the info panel and leaves
                // selectedWeapon unchanged.
                if (thisWeaponInfo.BaseUnlockLevel > WeaponShopModel.instance.Level)
                {
                    PanelModel.instance.CreateWeaponInfoPanel(thisWeaponID);
                }
                else if (weaponButtons != null)
                {
                    selectedWeapon = thisWeaponID;
                    
                    // selectedWeapon must be set first, because SetButtons reads that weapon's
                    // info.
                    SetButtons();

                    Vector3 moveToPosition = sender.gameObject.transform.position;
                    // Takes x and y from the tapped button but keeps the popup's own depth.
                    moveToPosition.z = weaponButtons.transform.position.z;
                    weaponButtons.transform.position = moveToPosition;
                    GrowButtons(weaponButtons);
                }
            }
        }
    }

    private void BuildingUpdateHandler()
    {
        // The panel title includes the shop level, so it is rebuilt when the building changes.
        UpdateLanguage();
    }
    /// <summary>
    /// Chooses among three popup layouts. Level 0 (unbought): buy sprite, select hidden, buttons at
    /// plus or minus buttonXposIn. Owned and currently upgrading: diamond speed-up sprite. Owned
    /// otherwise: upgrade sprite, greyed out when the upgrade is blocked.
    /// </summary>
    void SetButtons()
    {
        if (upgradeButtonSprite != null)
        {
            WeaponInfo selectedWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(selectedWeapon);
            if (selectedWeaponInfo != null)
            {
                if (selectedWeaponInfo.Level == 0)
                {
                    int buyButtonSpriteID = upgradeButtonSprite.GetSpriteIdByName("shopBuy");
                    upgradeButtonSprite.spriteId = buyButtonSpriteID;
                    selectButton.gameObject.SetActive(false);

                    Vector3 upgradePos = upgradeButton.transform.localPosition;
                    upgradePos.x = buttonXposIn;
                    upgradeButton.transform.localPosition = upgradePos;
                    Vector3 infoPos = infoButton.transform.localPosition;
                    infoPos.x = (-1f*buttonXposIn);
                    infoButton.transform.localPosition = infoPos;
                    ColourUpgradeButton();
                }
                else
                {
                    selectButton.gameObject.SetActive(true);

                    Vector3 upgradePos = upgradeButton.transform.localPosition;
                    upgradePos.x = buttonXposOut;
                    upgradeButton.transform.localPosition = upgradePos;
                    Vector3 infoPos = infoButton.transform.localPosition;
                    infoPos.x = (-1f*buttonXposOut);
                    infoButton.transform.localPosition = infoPos;
                    if (WeaponShopModel.instance.Busy && WeaponShopModel.instance.upgradingWeapon == selectedWeapon)
                    {
                        int speedUpButtonSpriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
                        upgradeButtonSprite.spriteId = speedUpButtonSpriteID;
                        ColourUpgradeButton();
                    }
                    else
                    {
                        int upgradeButtonSpriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
                        upgradeButtonSprite.spriteId = upgradeButtonSpriteID;
                        WeaponInfo thisInfo = WeaponShopModel.instance.GetWeaponInfo(selectedWeapon);
                        // Bitwise test: any one of the four blocking flags greys the button. For
                        // example, a result of NotEnoughGold alone is non-zero, so the button is
                        // greyed.
                        if (thisInfo != null && (thisInfo.CheckCanUpgrade(false) & (ItemProgress.TooLowPlayerLevel | ItemProgress.NotEnoughGold | ItemProgress.NotEnoughGems | ItemProgress.WeaponMaxed)) != 0)
                        {
                            GreyOutUpgradeButton();
                        } else
                        {
                            ColourUpgradeButton();
                        }
                    }

                    

                }
            }
        }
    }

    protected virtual void GreyOutUpgradeButton()
    {
        if (upgradeButtonSprite != null)
        {
            // Starts from the current colour but overwrites all four channels, so only the locked
            // values remain.
            Color thisColour = upgradeButtonSprite.color;
            thisColour.a = lockedAlpha;
            thisColour.r = lockedBlack;
            thisColour.g = lockedBlack;
            thisColour.b = lockedBlack;
            upgradeButtonSprite.color = thisColour;
        }
    }

    protected virtual void ColourUpgradeButton()
    {
        if (upgradeButtonSprite != null)
        {
            // Plain white restores the sprite's own colours at full alpha.
            upgradeButtonSprite.color = Color.white;
        }
    }

    void DisplayLockedPanel(WeaponID lockedWeapon, int shopLevel)
    {
        string tempTitleString = "LOCKED_WEAPON";
        string tempBodyString = "UNLOCKED_WEAPON_REQ";
        // [XXX] takes the weapon's enum name and [YYY] the shop level.
        tempBodyString = GHTool.ReplaceStringInString(tempBodyString, "[XXX]", lockedWeapon.ToString());
        tempBodyString = GHTool.ReplaceStringInString(tempBodyString, "[YYY]", shopLevel.ToString());
        AlertPanelScript alertPanel = PanelModel.instance.CreateAlertPanel(null, null, tempTitleString, tempBodyString);
        alertPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
    }

    void InfoButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        // Without a selection, only the tap sound plays and the popup stays as it is.
        if (selectedWeapon == WeaponID.None) return;
        PanelModel.instance.CreateWeaponInfoPanel(selectedWeapon);
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
    }

    /// <summary>
    /// Only owned weapons (Level other than 0) can be chosen. The previous choice for the type is
    /// the pending one if there is one, otherwise the model's saved one. Both buttons are redrawn
    /// so the mark moves from old to new. Example: saved A, pick B gives old A; pick C next gives
    /// old B.
    /// </summary>
    void SelectButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        if (selectedWeapon != WeaponID.None)
        {
            WeaponInfo thisWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(selectedWeapon);
            if (thisWeaponInfo != null && thisWeaponInfo.Level != 0)
            {
                if (newSelectedWeapons == null)
                {
                    newSelectedWeapons = new Dictionary<WeaponType, WeaponID>();
                }
                WeaponID oldWeapon = WeaponID.None;
                if (newSelectedWeapons.ContainsKey(thisWeaponInfo.weaponType))
                {
                    oldWeapon = newSelectedWeapons[thisWeaponInfo.weaponType];
                }
                else
                {
                    oldWeapon = WeaponShopModel.instance.GetSelectedWeapon(thisWeaponInfo.weaponType);
                }
                newSelectedWeapons[thisWeaponInfo.weaponType] = selectedWeapon;
                SetUpWeaponButton(oldWeapon);
                SetUpWeaponButton(selectedWeapon);
            }
        }
        // The popup closes even when nothing was chosen.
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
        
    }

    /// <summary>
    /// None, and IDs whose button is missing or destroyed, are skipped.
    /// </summary>
    void SetUpWeaponButton(WeaponID buttonID)
    {
        if (buttonID == WeaponID.None) return;
        if (weaponShopButtonDictionary.ContainsKey(buttonID) && weaponShopButtonDictionary[buttonID] != null)
        {
            weaponShopButtonDictionary[buttonID].SetUpWeaponButton();
        }
    }

    /// <summary>
    /// A pending choice overrides the saved one for its type; types without a pending choice fall
    /// back to the model's list. Example: saved [A] and pending {StrongProjectile: B}, with A a
    /// strong projectile, gives false for A and true for B. An ID with no info returns false.
    /// </summary>
    public bool IsWeaponSelected(WeaponID checkWeaponID)
    {
        if (checkWeaponID == WeaponID.None) return false;
        if (newSelectedWeapons == null)
        {
            List<WeaponID> currentWeapons = WeaponShopModel.instance.GetAllSelectedWeapons();
            return currentWeapons.Contains(checkWeaponID);
        }
        else
        {
            WeaponInfo thisWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(checkWeaponID);
            if (thisWeaponInfo != null)
            {
                if (newSelectedWeapons.ContainsKey(thisWeaponInfo.weaponType))
                {
                    if (newSelectedWeapons[thisWeaponInfo.weaponType] == checkWeaponID)
                    {
                        return true;
                    } else {
                        return false;
                    }
                } else
                {
                    List<WeaponID> currentWeapons = WeaponShopModel.instance.GetAllSelectedWeapons();
                    return currentWeapons.Contains(checkWeaponID);
                }
            }
            
        }

        return false;
    }

    /// <summary>
    /// Three cases: speed up if this weapon is the one being upgraded and is not maxed; open the
    /// upgrade panel if it is not maxed; otherwise show a max-level alert. After each case the
    /// selection is cleared and the popup shrinks.
    /// </summary>
    void UpgradeButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        if (selectedWeapon == WeaponID.None) return;
        WeaponInfo thisWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(selectedWeapon);
        if (thisWeaponInfo != null && selectedWeapon != WeaponID.None)
        {
            if (WeaponShopModel.instance.Busy && WeaponShopModel.instance.upgradingWeapon == selectedWeapon && thisWeaponInfo.Level != thisWeaponInfo.maxLevel)
            {
                WeaponShopModel.instance.SpeedUp();
                StartCoroutine(ShrinkButtons(weaponButtons));
            }
            else if (thisWeaponInfo != null && thisWeaponInfo.Level != thisWeaponInfo.maxLevel)
            {
                PanelModel.instance.CreateWeaponUpgradePanel(selectedWeapon);
            }
            else
            {
                // The alert title is the item name, and the body's [XXX] is replaced by that name
                // too.
                string tempTitleString = LocalizationModel.instance.GetItemName(selectedWeapon);
                string tempBodyString = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
                tempBodyString = GHTool.ReplaceStringInString(tempBodyString, "[XXX]", LocalizationModel.instance.GetItemName(selectedWeapon));
                AlertPanelScript alertPanel = PanelModel.instance.CreateAlertPanel(null, null, tempTitleString, tempBodyString);
                alertPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
            }
            selectedWeapon = WeaponID.None;
            StartCoroutine(ShrinkButtons(weaponButtons));
        }
        
    }

    public void UpgradePanelYesButtonHandler(PanelScript sender)
    {
        // Upgrades whatever selectedWeapon holds at this moment, then closes the popup.
        WeaponShopModel.instance.UpgradeWeapon(selectedWeapon);
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
    }

    public void UpgradePanelInstantButtonHandler(PanelScript sender)
    {
        WeaponInfo thisWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(selectedWeapon);
        // With no info for the selection, nothing is upgraded, but the popup still closes.
        if (thisWeaponInfo != null)
        {
            thisWeaponInfo.InstantUpgrade();
        }
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
    }

    public void SpeedUpPanelYesButtonHandle(PanelScript sender)
    {
        // Speeds up the model's current upgrade, whatever the selection is.
        WeaponShopModel.instance.SpeedUp();
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
    }

    public void UpgradePanelNoButtonHandler(PanelScript sender)
    {
        selectedWeapon = WeaponID.None;
        StartCoroutine(ShrinkButtons(weaponButtons));
    }

    void GrowButtons(GameObject growButtons)
    {
        if (growButtons != null)
        {
            // Activated first so the scale change is visible. GHTool.Scale is asked to go from
            // buttonsInitialScale to a uniform 0.7 over buttonsGrowTime.
            growButtons.SetActive(true);
            GHTool.Scale(growButtons, buttonsInitialScale, new Vector3(0.7f, 0.7f, 0.7f), buttonsGrowTime);
        }
    }

    IEnumerator ShrinkButtons(GameObject shrinkButtons)
    {
        // Does nothing when the popup is already inactive, so closing an already closed popup has
        // no effect.
        if (shrinkButtons != null && shrinkButtons.activeSelf)
        {
            GHTool.Scale(shrinkButtons, new Vector3(0.7f, 0.7f, 0.7f), buttonsInitialScale, buttonsGrowTime);
            // Waits for the shrink time before deactivating, so the shrink can be seen.
            yield return new WaitForSeconds(buttonsGrowTime);
            shrinkButtons.SetActive(false);
        }
        
    }

    protected void WeaponShopUpdateHandler(bool iUpgrading)
    {
        // When the flag is true, each weapon whose BaseUnlockLevel equals the shop's current level
        // is marked new and its button redrawn. Example: the shop reaching level 4 marks the
        // weapons that unlock at 4.
        if (iUpgrading)
        {
            foreach (WeaponID loopWeaponID in WeaponShopModel.instance.allWeaponIDs)
            {
                WeaponInfo loopWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(loopWeaponID);
                if (loopWeaponInfo != null && loopWeaponInfo.BaseUnlockLevel == WeaponShopModel.instance.Level)
                {
                    newWeapons.Add(loopWeaponID);
                    if (weaponShopButtonDictionary.ContainsKey(loopWeaponID) && weaponShopButtonDictionary[loopWeaponID] != null)
                    {
                        weaponShopButtonDictionary[loopWeaponID].SetUpWeaponButton();
                    }
                }
            }
        }
    }

    protected void ItemTimerUpdateHandler()
    {
        LoadTimer();
    }

    void LoadTimer()
    {
        // During an upgrade, the timer gets the weapon's full duration and the model's end time
        // and is moved onto that weapon's button. Otherwise the timer only refreshes itself.
        if (WeaponShopModel.instance.upgradingWeapon != WeaponID.None)
        {
            WeaponInfo upgradingInfo = WeaponShopModel.instance.GetWeaponInfo(WeaponShopModel.instance.upgradingWeapon);
            float totalTime = upgradingInfo.CurrentUpgradeDuration;
            setTimerToWeapon(WeaponShopModel.instance.upgradingWeapon, totalTime, WeaponShopModel.instance.BusyEndTime);
        } else
        {
            UpgradeTimer thisTimer = weaponTimer.GetComponent<UpgradeTimer>();
            if (thisTimer != null)
            {
                thisTimer.UpdateTimer();
            }
        }
    }

    public void setTimerToWeapon(WeaponID upgradingWeapon, float totalTime, System.DateTime endTime)
    {
        UpgradeTimer thisTimer = weaponTimer.GetComponent<UpgradeTimer>();
        if (thisTimer != null)
        {
            thisTimer.StartTimer(totalTime, endTime);
        }
        // Searches all child buttons, so every button with a matching ID moves the timer.
        WeaponShopButton[] weaponButtons = base.gameObject.GetComponentsInChildren<WeaponShopButton>();
        foreach (WeaponShopButton weaponButton in weaponButtons)
        {
            if (weaponButton.buttonWeaponID == upgradingWeapon)
            {
                Vector3 moveToPosition = weaponTimer.transform.position;
                moveToPosition = weaponButton.gameObject.transform.position;
                // Takes the button's x and y but keeps the timer's own depth.
                moveToPosition.z = weaponTimer.transform.position.z;
                weaponTimer.transform.position = moveToPosition;
            }
        }
    }

    void UpdateLanguage()
    {
        LocalizationModel thisLoc = LocalizationModel.instance;
        // Fonts are reapplied before the texts are set, since the language may have changed.
        thisLoc.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);
        thisLoc.SetFontWeaponCategory(StrongProjectileTitle, LocalizationModel.GHFont.Consolas, false);
        thisLoc.SetFontWeaponCategory(WeakProjectileTitle, LocalizationModel.GHFont.Consolas, false);
        thisLoc.SetFontWeaponCategory(MeleeBoostsTitle, LocalizationModel.GHFont.Consolas, false);
        thisLoc.SetFontWeaponCategory(TrapsTitle, LocalizationModel.GHFont.Consolas, false);
        thisLoc.SetFontWeaponCategory(SpecialTitle, LocalizationModel.GHFont.Consolas, false);

        // Example result: the localized shop name followed by " Lv.3" for level 3.
        panelLabel.Text = thisLoc.GetLocalizedString("BUILDING_TITLE_WeaponShop") + " Lv." + WeaponShopModel.instance.Level;

        // Category keys are "WEAPON_CATEGORY_" plus the enum name, for example
        // WEAPON_CATEGORY_Trap.
        StrongProjectileTitle.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + WeaponType.StrongProjectile.ToString());
		WeakProjectileTitle.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + WeaponType.WeakProjectile.ToString());
		MeleeBoostsTitle.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + WeaponType.MeleeBoost.ToString());
		TrapsTitle.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + WeaponType.Trap.ToString());
		SpecialTitle.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + WeaponType.Special.ToString());
        
        
    }

    public override void Show()
    {

        base.Show();

        // Redraws every button on each show so new, selected and level states match the model.
        WeaponShopButton[] weaponShopButtons = weaponButtonGOs.GetComponentsInChildren<WeaponShopButton>();
        foreach (WeaponShopButton thisButton in weaponShopButtons)
        {
            thisButton.SetUpWeaponButton();
        }
    }

    public override void Hide()
    {
        // Pending choices go to the model once and are then cleared, so the next opening starts
        // from the saved selection.
        if (newSelectedWeapons != null)
        {
            WeaponShopModel.instance.SelectWeapons(newSelectedWeapons);
            newSelectedWeapons = null;
        }
        selectedWeapon = WeaponID.None;
        // The popup is closed before the base class hides the panel.
        StartCoroutine(ShrinkButtons(weaponButtons));
        base.Hide();
    }
}
