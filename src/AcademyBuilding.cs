/*
 * Shows the academy as a town building, taking its graphic number, level and upgrade check from
 * the AcademyModel singleton and filling in TownBuilding hooks. Start subscribes four model
 * delegates after base.Start, and OnDestroy removes the same four, so model events drive the
 * image, level text, busy timer and upgrade bubble. The busy timer has two paths: the inherited
 * two-argument setTimer returns early while a stat is being upgraded, and the three-argument
 * overload runs only then and also shows that stat's icon.
 */
using System;
using System.Collections;
using UnityEngine;
using Hashtable=System.Collections.Hashtable;
public class AcademyBuilding : TownBuilding{
	
	// sprites
	public GameObject 	upgradingAcademyIconBox;
	public tk2dSprite 	upgradingAcademyIcon;
	public tk2dSprite 	upgradeButtonSprite;
	public GameObject 	academyIsNewIcon;
	public GameObject 	academyButtonIsNewIcon;
	
	// instance
	public static AcademyBuilding 	instance;
	
	////////////////////////////////////////////////////////////////////////////
	
	protected override int CurrentBuildingGraphicNo{
		get{ return AcademyModel.instance.CurrentBuildingGraphics; }
	}
	
	protected override bool BuildingCanUpgrade{
		// CheckCanUpgrade returns an int where 0 means the academy can upgrade; GrowButtons
		// separately tests bits 4 and 8 of the same result.
		get {return AcademyModel.instance.CheckCanUpgrade(false) == 0;}
	}

	protected override int BuildingLevel{
		get{ return AcademyModel.instance.Level;}
	}
	
	////////////////////////////////////////////////////////////////////////////
	
	protected override void Awake(){
		base.Awake();
		instance = this;
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Each subscription here needs a matching removal in OnDestroy, or the model would keep
		// calling into this destroyed object.
		AcademyModel.instance.townTimerUpdateDelegate 	+= TownTimerUpdateHandler;
		AcademyModel.instance.buildingUpdateDelegate2 	+= BuildingUpdateHandler;
		AcademyModel.instance.itemTimerUpdateDelegate 	+= ItemTimerUpdateHandler;
		AcademyModel.instance.buildingUpdateDelegate 	+= CheckAndShowUpgradeBubble;
		
		OnTownLoad();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		AcademyModel.instance.townTimerUpdateDelegate 	-= TownTimerUpdateHandler;
		AcademyModel.instance.buildingUpdateDelegate2 	-= BuildingUpdateHandler;
		AcademyModel.instance.itemTimerUpdateDelegate 	-= ItemTimerUpdateHandler;
		AcademyModel.instance.buildingUpdateDelegate 	-= CheckAndShowUpgradeBubble;
	}
	
	public void OnTownLoad()
	{
		// The new icons show only while Tutorial4 is unfinished and league points are in 50 to 79;
		// for example, 50 shows them and 80 hides them.
		if (!TutorialModel.instance.IsTutorialComplete(TutorialID.Tutorial4) && PlayerModel.instance.leaguePoints >= 50 && PlayerModel.instance.leaguePoints < 80)
		{
			academyIsNewIcon.SetActive(true);
			academyButtonIsNewIcon.SetActive(true);
			MoveCameraToShop();
		}
		else
		{
			academyIsNewIcon.SetActive(false);
			academyButtonIsNewIcon.SetActive(false);
		}
	}
	
	protected override void OpenBuildingInfo()
	{
		// Only the building's icon is hidden here; the button icon stays until OnTownLoad runs
		// again with the condition false.
		academyIsNewIcon.SetActive(false);
		base.OpenBuildingInfo();
	}
	
	////////////////////////////////////////////////////////////////////////////
	
	protected override void GrowButtons(GameObject growButtons)
	{
		if (upgradeButtonSprite != null) {
			int spriteID = 0;
			// While busy, the button becomes a diamond speed-up button and is never greyed out.
			if (AcademyModel.instance.Busy) {
				spriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
				upgradeButtonSprite.scale = new Vector3(0.8f, 0.8f, 0.8f);
				RestoreUpgradeButton();
			} else {
				spriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
				upgradeButtonSprite.scale = new Vector3(0.9f, 0.9f, 0.9f);
				// A result of 4 gives 4 & 12 = 4, so the button is greyed; a result of 1 gives 0,
				// so it stays active even though BuildingCanUpgrade is false.
				if ((AcademyModel.instance.CheckCanUpgrade(false) & 12) != 0) {
					GreyOutUpgradeButton();
				} else {
					RestoreUpgradeButton();
				}
			}
			// A sprite ID of 0 is treated as not found, and the current sprite is kept.
			if (spriteID != 0) {
				upgradeButtonSprite.spriteId = spriteID;
			}
		}
		base.GrowButtons(growButtons);
	}

	protected override void UpgradeButtonHandler(tk2dButton sender)
	{
		base.UpgradeButtonHandler (sender);
		if (AcademyModel.instance.Busy)
		{
			AcademyModel.instance.SpeedUp();
		}
		else
		{
			// Below max level the upgrade panel opens; at max level a one-button alert is shown
			// instead.
			if (AcademyModel.instance.Level != AcademyModel.instance.maxLevel)
			{
				PanelModel.instance.CreateBuildingUpgradePanel(buildingID);
			}
			else
			{
				// At max level
				string t = LocalizationModel.instance.GetItemName (buildingID);// Academy
				string m = LocalizationModel.instance.GetLocalizedString ("AT_MAX_LEVEL");
				// The localized message carries an [XXX] placeholder that is replaced with the
				// building's item name.
				m = GHTool.ReplaceStringInString (m, "[XXX]", LocalizationModel.instance.GetItemName (buildingID));
				AlertPanelScript ap = PanelModel.instance.CreateAlertPanel (null, null, t, m);
				ap.SetYesButtonText(LocalizationModel.instance.GetLocalizedString ("CLOSE"));
			}
		}
	}
	
	protected override void OpenBuildingPanel()
	{
		// Does nothing when no AcademyPanel instance exists.
		if (AcademyPanel.instance != null)
		{
			AcademyPanel.instance.Show();
			AcademyPanel.instance.LoadPanel();
		}
	}

	private void BuildingUpdateHandler(bool iUpgrading)
	{
		SetBuildingImage(iUpgrading);
		UpdateLanguage();
		if (upgradeable && buildingLevelText != null){
			buildingLevelText.Text = BuildingLevel.ToString();
		}
	}
	
	private void ItemTimerUpdateHandler()
	{
		LoadTimer();
	}
	
	private void LoadTimer()
	{
		// Does nothing when no stat is being upgraded.
		if (AcademyModel.instance.upgradingStat != AcademyType.None)
		{
			AcademyInfo ai = AcademyModel.instance.GetAcademyInfo(AcademyModel.instance.upgradingStat);
			// The total comes from the upgrading stat's info, while the end time comes from the
			// model.
			float totaltime =  ai.CurrentUpgradeDuration;
			Debug.Log("totaltime:" + totaltime);
			setTimer(totaltime, AcademyModel.instance.BusyEndTime, AcademyModel.instance.upgradingStat);
		}
	}

	public override void setTimer(float TotalBusyTime, DateTime BusyEndTime)
	{
		if (AcademyModel.instance.upgradingStat != AcademyType.None)
		{ // only show during whole building upgrade
			return;
		}
		base.setTimer (TotalBusyTime, BusyEndTime);
		if (upgradingAcademyIconBox != null){
			// The stat icon is hidden while the plain building timer is shown.
			upgradingAcademyIconBox.SetActive(false);
		}
	}
	
	public void setTimer(float TotalBusyTime, DateTime BusyEndTime, AcademyType upgradingAcademy)
	{
		if (AcademyModel.instance.upgradingStat == AcademyType.None)
		{ // no whole building upgrade
			return;
		}
		
		base.setTimer (TotalBusyTime, BusyEndTime);
		
		if (upgradingAcademyIcon != null){
			// The sprite name comes from the enum name, so a stat named Foo looks up
			// AcademyFooIcon; the box appears only if that sprite exists.
			int spriteID = upgradingAcademyIcon.GetSpriteIdByName("Academy" + upgradingAcademy.ToString() + "Icon");
			if (spriteID != 0 && upgradingAcademyIconBox != null){
				upgradingAcademyIconBox.SetActive(true);
				
				upgradingAcademyIcon.spriteId = spriteID;
			}
		}
	}
		
	////////////////////////////////////////////////////////////////////////////
	
	protected override void UpdateLanguage()
	{
		LocalizationModel lm = LocalizationModel.instance;
		
		if (buildingTitleText != null && lm != null){
			lm.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow);
			// The title is the localized BUILDING_TITLE_ key for this building plus " Lv." and the
			// level, shrunk to fit a width of 5.5.
			GHTool.SizeTextToMaxWidth(buildingTitleText, LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_" + buildingID.ToString()) + " Lv." + AcademyModel.instance.Level, 5.5f);
		}
		
		if (academyButtonIsNewIcon != null){
			SpriteText newText = academyButtonIsNewIcon.GetComponentInChildren<SpriteText>();
			if (newText != null){
				LocalizationModel.instance.SetFont(newText, LocalizationModel.GHFont.BayformanceShadow);
				newText.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	}
}
