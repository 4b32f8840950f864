/*
 * Drives the academy screen. Five stat buttons are created from a prefab under fixed anchor
 * objects, and tapping one opens an info/upgrade button pair beneath it. selecedType holds the
 * current choice; a repeat tap clears it, and it is reset to None after each action while the pair
 * shrinks away. The upgrade button becomes a speed-up when the selected stat is the one
 * AcademyModel is upgrading. The shared timer is moved under whichever stat is upgrading. Model
 * and language handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AcademyPanel : TownPanel
{

    #region Designer Vars
    /// <summary>
    /// Anchor objects marking where each stat's button is created; GetButtonByType maps each
    /// AcademyType back to one of them.
    /// </summary>
    public GameObject topSpeedButton;
    public GameObject accelerationButton;
    public GameObject energyButton;
    public GameObject defenseButton;
    public GameObject starMultiplierButton;

    /// <summary>
    /// One timer shared by all stats and moved under the upgrading one.
    /// </summary>
    public UpgradeTimer academyTimer;

    public GameObject academyButtonPrefab;

    #endregion

    #region private Vars
    /// <summary>
    /// The selected stat, or None while the info buttons are hidden.
    /// </summary>
    private AcademyType selecedType;

    /// <summary>
    /// The scale the info buttons grow from and shrink back to, over buttonsGrowTime seconds.
    /// </summary>
    public Vector3 buttonsInitialScale = Vector3.zero;
    public float buttonsGrowTime = .2f;

    public GameObject infoButtons;
    public tk2dButton infoButton;
    public tk2dButton upgradeButton;

    public tk2dSprite upgradeButtonSprite;

    /// <summary>
    /// Vertical offset from a stat button to the info pair and the timer; -3.5 places them below
    /// it.
    /// </summary>
    public float buttonOffset = -3.5f;

    /// <summary>
    /// Greyed look for a blocked upgrade: alpha 0.43 with each of red, green and blue at 0.4375.
    /// </summary>
    public float lockedAlpha = .43f;
    public float lockedBlack = .4375f;

    #endregion
    // --------------------------------------------------------
    // Accessors
    // --------------------------------------------------------
    #region properties
    #endregion
    // --------------------------------------------------------
    // Delegates
    // --------------------------------------------------------
    #region delegates
    public delegate void AcademyTypeUpdateDelegate(AcademyType academyType);

    public static AcademyTypeUpdateDelegate academyTypeUpdateDelegate;
    #endregion
    public static AcademyPanel instance;

    // --------------------------------------------------------
    // Base methods
    // --------------------------------------------------------
    #region base methods
    // Use this for initialization
    protected void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Relies on AcademyModel.instance already being set when the handlers are added.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        LocalizationModel.languageChangedDelegate += UpdateLanguage;

        AcademyModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
        AcademyModel.instance.buildingUpdateDelegate += BuildingUpdateHandler;

        UpdateLanguage();
    }

    /// <summary>
    /// Removes the same handlers so the model does not keep calling a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        LocalizationModel.languageChangedDelegate -= UpdateLanguage;

        AcademyModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
        AcademyModel.instance.buildingUpdateDelegate -= BuildingUpdateHandler;
    }
    #endregion

    public override void LoadPanel()
    {
        // Once loaded is set, repeated calls return here, so the press handlers are not attached
        // twice.
        if (loaded)
            return;

        base.LoadPanel();

        
        // The HUD camera is used when present, with the main camera as the fallback.
        Camera loadCamera = Camera.main;
        if (HUD.instance != null && HUD.instance.hudCamera != null)
            loadCamera = HUD.instance.hudCamera;
        
        // The info and upgrade handlers are attached only when a HUD camera exists.
        if (HUD.instance != null && HUD.instance.hudCamera != null)
        {

            loadCamera = HUD.instance.hudCamera;

            if (infoButton != null)
            {
                infoButton.ButtonPressedEvent += InfoButtonHandler;
                infoButton.viewCamera = loadCamera;
            }

            if (upgradeButton != null)
            {
                upgradeButton.ButtonPressedEvent += UpgradeButtonHandler;
                upgradeButton.viewCamera = loadCamera;
            }

        }

        // Each stat gets its own button. The timer loads last, after the buttons it may be placed
        // under.
        LoadAcademyStat(topSpeedButton, AcademyType.TopSpeed);
        LoadAcademyStat(accelerationButton, AcademyType.Acceleration);
        LoadAcademyStat(energyButton, AcademyType.EnergyRechargeBonus);
        LoadAcademyStat(defenseButton, AcademyType.Defense);
        LoadAcademyStat(starMultiplierButton, AcademyType.StarMultiplier);

        LoadTimer();
    }

    /// <summary>
    /// Creates a stat button at the anchor and tags it with its type so AcademyButtonHandler can
    /// read it back. Its presses are routed to that handler.
    /// </summary>
    public void LoadAcademyStat(GameObject academyButtonSpot, AcademyType buttonType)
    {
        Camera newViewCamera = Camera.main;
        if (HUD.instance != null && HUD.instance.hudCamera != null)
            newViewCamera = HUD.instance.hudCamera;

        GameObject academyButtonButton = (GameObject)Instantiate(academyButtonPrefab);
        if (academyButtonButton != null)
        {
            // Position is set before parenting; Unity keeps the world position when reparenting,
            // so the button lands on the anchor.
            academyButtonButton.transform.position = academyButtonSpot.transform.position;
            academyButtonButton.transform.parent = academyButtonSpot.transform;

            AcademyButton ss = academyButtonButton.GetComponent<AcademyButton>();
            if (ss != null)
                ss.SetAcademyType(buttonType);

            tk2dButton button = academyButtonButton.GetComponent<tk2dButton>();
            if (button != null)
            {
                button.ButtonPressedEvent += AcademyButtonHandler;
                button.viewCamera = newViewCamera;
            }
        }
    }

    /// <summary>
    /// Building changes refresh the title, so its level text stays current.
    /// </summary>
    void BuildingUpdateHandler()
    {
        UpdateLanguage();
    }

    public override void Hide()
    {
        // Hiding clears the selection, so the next show starts with no pair open.
        selecedType = AcademyType.None;
        StartCoroutine(ShrinkButtons(infoButtons));
        base.Hide();
    }

    private void AcademyButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        AcademyType buttonType = AcademyType.None;

        AcademyButton ss = sender.gameObject.GetComponent<AcademyButton>();
        if (ss != null)
        {
            buttonType = ss.buttonAcademyType;
        }

        // Tapping the selected stat again deselects it and hides the pair. Tapping another stat
        // selects it and moves the pair under it. For a button at y 2, the pair goes to y -1.5 and
        // keeps its own z.
        if (buttonType != AcademyType.None)
        {
            if (buttonType == selecedType)
            {
                selecedType = AcademyType.None;
                if (infoButtons != null)
                {
                    StartCoroutine(ShrinkButtons(infoButtons));
                }
            } else
            {
                selecedType = buttonType;
                // The pair opens only if the stat has info; otherwise selecedType is set but
                // nothing is shown.
                AcademyInfo academyInfo = AcademyModel.instance.GetAcademyInfo(buttonType);
                if (academyInfo != null)
                {
                    if (infoButtons != null)
                    {
                        selecedType = buttonType;
                        SetButtons();
                        Vector3 buttonPosition = sender.gameObject.transform.position;
                        buttonPosition.y += buttonOffset;
                        buttonPosition.z = infoButtons.transform.position.z;
                        infoButtons.transform.position = buttonPosition;

                        GrowButtons(infoButtons);
                    }
                }
            }
        }
    }

    private void SetButtons()
    {
        if (upgradeButtonSprite != null)
        {
            // While this stat is upgrading, the button shows the diamond icon for a speed-up and
            // stays coloured.
            if(AcademyModel.instance.Busy && AcademyModel.instance.upgradingStat == selecedType){
                int spriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
                upgradeButtonSprite.spriteId = spriteID;
                ColourUpgradeButton();
            }else{
                int spriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
                upgradeButtonSprite.spriteId = spriteID;
                AcademyInfo academyInfo = AcademyModel.instance.GetAcademyInfo(selecedType);
                // Greyed only for the MaxedOut or NotEnoughPlayerXP flags; any other failure flag
                // leaves the button coloured.
                if(academyInfo != null
                   && ((academyInfo.CheckCanUpgrade(false) & (int)(EnumUpgradeFailureReason.MaxedOut | EnumUpgradeFailureReason.NotEnoughPlayerXP)) > 0)){
                    GreyOutUpgradeButton();
                }
                else{
                    ColourUpgradeButton();
                }
            }
        }
    }

    protected virtual void GreyOutUpgradeButton(){
        if(upgradeButtonSprite != null){
            Color spriteColor = upgradeButtonSprite.color;
            spriteColor.a = lockedAlpha;
            spriteColor.r = lockedBlack;
            spriteColor.g = lockedBlack;
            spriteColor.b = lockedBlack;
            
            upgradeButtonSprite.color = spriteColor;
            
        }
    }
    
    protected virtual void ColourUpgradeButton(){
        if(upgradeButtonSprite != null){
            upgradeButtonSprite.color = Color.white;
        }
    }

    private void InfoButtonHandler(tk2dButton sender)
    {
        // A press with no selection does nothing.
        if (selecedType == AcademyType.None)
            return;

        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        PanelModel.instance.CreateAcademyInfoPanel(selecedType);
        selecedType = AcademyType.None;

        StartCoroutine(ShrinkButtons(infoButtons));
    }

    private void UpgradeButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);

        AcademyInfo academyInfo = AcademyModel.instance.GetAcademyInfo(selecedType);
        if (academyInfo != null)
        {

            // Three outcomes: speed up this stat's running upgrade, open the upgrade panel below
            // max level, or show an at-max alert with [XXX] replaced by the stat name.
            if(AcademyModel.instance.Busy && AcademyModel.instance.upgradingStat == selecedType && academyInfo.Level != academyInfo.maxLevel ){
                AcademyModel.instance.SpeedUp();
                StartCoroutine(ShrinkButtons(infoButtons));
            }
            else{
                if (academyInfo != null && academyInfo.Level != academyInfo.maxLevel)
                {
                    PanelModel.instance.CreateAcademyUpgradePanel(selecedType);
                }else{
                    string title = LocalizationModel.instance.GetItemName(selecedType);
                    string message = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
                    message = GHTool.ReplaceStringInString(message, "[XXX]", LocalizationModel.instance.GetItemName(selecedType));
                    
                    AlertPanelScript alert = PanelModel.instance.CreateAlertPanel((AlertPanelScript.YesButtonDelegate)null, (AlertPanelScript.CloseButtonDelegate)null, title, message);
                    alert.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
                }
                StartCoroutine(ShrinkButtons(infoButtons));
                selecedType = AcademyType.None;
            }
        }
    }

    /// <summary>
    /// selecedType is read before it is reset. Each of these panel handlers ends by clearing it and
    /// shrinking the pair.
    /// </summary>
    public void UpgradePanelYesButtonHandler(PanelScript sender)
    {
        AcademyModel.instance.UpgradeAcademyStat(selecedType);
        selecedType = AcademyType.None;
        StartCoroutine(ShrinkButtons(infoButtons));
    }

    public void UpgradePanelInstantButtonHandler(PanelScript sender)
    {
        AcademyInfo academyInfo = (AcademyInfo)AcademyModel.instance.GetAcademyInfo(selecedType);
        if (academyInfo != null)
        {
            academyInfo.InstantUpgrade();
        }

        selecedType = AcademyType.None;
        StartCoroutine(ShrinkButtons(infoButtons));
    }

    public void SpeedUpPanelYesButtonHandler(PanelScript sender)
    {
        AcademyModel.instance.SpeedUp();
        selecedType = AcademyType.None;
        StartCoroutine(ShrinkButtons(infoButtons));
    }


    public void UpgradePanelNoButtonHandler(PanelScript sender)
    {
        selecedType = AcademyType.None;
        StartCoroutine(ShrinkButtons(infoButtons));
    }

    /// <summary>
    /// The pair is activated first so it is visible while it scales from buttonsInitialScale up to
    /// 0.7.
    /// </summary>
    private void GrowButtons(GameObject growButtons)
    {
        if (growButtons != null)
        {
            growButtons.SetActive(true);
            GHTool.Scale(growButtons, buttonsInitialScale, new Vector3(.7f, .7f, .7f), buttonsGrowTime);
        }
    }

    /// <summary>
    /// Coroutine. An already inactive pair is left alone; otherwise it scales down over
    /// buttonsGrowTime and is deactivated only after that wait.
    /// </summary>
    private IEnumerator ShrinkButtons(GameObject shrinkButtons)
    {
        if (shrinkButtons != null && shrinkButtons.activeSelf)
        {
            GHTool.Scale(shrinkButtons, new Vector3(.5f, .5f, .5f), buttonsInitialScale, buttonsGrowTime);

            yield return new WaitForSeconds(buttonsGrowTime);

            shrinkButtons.SetActive(false);
        }
    }

    private void ItemTimerUpdateHandler()
    {
        LoadTimer();
    }

    /// <summary>
    /// If a stat is upgrading, the timer restarts with that stat's full duration and the model's
    /// end time. With None, the timer only refreshes.
    /// </summary>
    private void LoadTimer()
    {
        if ((int)AcademyModel.instance.upgradingStat != (int)AcademyType.None)
        {
            AcademyInfo academyInfo = (AcademyInfo)AcademyModel.instance.GetAcademyInfo(AcademyModel.instance.upgradingStat);
            float totalTime = academyInfo.CurrentUpgradeDuration;
            setTimerToStat(AcademyModel.instance.upgradingStat, totalTime, AcademyModel.instance.BusyEndTime);
        } else
        {
            academyTimer.UpdateTimer();
        }
    }

    /// <summary>
    /// An unmatched type still starts the timer but leaves it in place, because GetButtonByType
    /// returns null.
    /// </summary>
    public void setTimerToStat(AcademyType upgradingStat, float totalTime, DateTime endTime)
    {
        UpgradeTimer tempTimer = academyTimer.GetComponent<UpgradeTimer>();
        if (tempTimer != null)
        {
            tempTimer.StartTimer(totalTime, endTime);
        }
        GameObject button = GetButtonByType(upgradingStat);
        if (button != null)
        {
            Vector3 buttonPosition = academyTimer.transform.position;
            buttonPosition = button.transform.position;
            buttonPosition.y += buttonOffset;
            buttonPosition.z = academyTimer.transform.position.z;
            academyTimer.transform.position = buttonPosition;


        }
    }

    /// <summary>
    /// None or any other type returns null.
    /// </summary>
    private GameObject GetButtonByType(AcademyType buttonType)
    {
        if (buttonType == AcademyType.TopSpeed)
        {
            return topSpeedButton;
        } else if (buttonType == AcademyType.Acceleration)
        {
            return accelerationButton;
        } else if (buttonType == AcademyType.EnergyRechargeBonus)
        {
            return energyButton;
        } else if (buttonType == AcademyType.Defense)
        {
            return defenseButton;
        } else if (buttonType == AcademyType.StarMultiplier)
        {
            return starMultiplierButton;
        }

        return null;
    }
    
    /// <summary>
    /// The title appends " Lv." and the academy's building level to the localized name.
    /// </summary>
    private void UpdateLanguage()
    {
        LocalizationModel lm = LocalizationModel.instance;

        if (panelLabel != null && lm != null)
        {
            lm.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);
            panelLabel.Text = lm.GetLocalizedString("BUILDING_TITLE_Academy") + " Lv." + AcademyModel.instance.Level;
        }
    }
}
