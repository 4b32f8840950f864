/*
 * Shows the monster shop in the town and keeps it in step with MonsterShopModel, covering bubbles,
 * the busy timer, the building graphic and the upgrade button look. Start subscribes handlers to
 * model delegates and OnDestroy removes the same set, so model events drive every refresh after
 * load. Taps go through EnterButtonHandler, UpgradeButtonHandler and OpenBuildingInfo, which open
 * panels, speed up an upgrade or collect stored beans. The two setTimer overloads split the timer
 * by whether a monster is upgrading, and only the three-argument one shows the monster icon box.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MonsterShopBuilding : TownBuilding {
	public CollectResourceScript collectResourceScript;
	public tk2dSprite upgradeButtonSprite;
	
	public GameObject upgradingMonsterIconBox;
	public tk2dSprite upgradingMonsterIcon0, upgradingMonsterIcon1, upgradingMonsterIcon2;
	
	public GameObject monsterIsNewIcon;
	public GameObject monsterButtonIsNewIcon;
	
	/// <summary>
	/// Set in Awake, so it stays null until a shop has awakened and points at the last one that
	/// did.
	/// </summary>
	public static MonsterShopBuilding instance = null;
	
	protected override int CurrentBuildingGraphicNo { get{ return MonsterShopModel.instance.CurrentBuildingGraphics; } }
    /// <summary>
    /// Any nonzero code from CheckCanUpgrade(false) counts as unable to upgrade here.
    /// </summary>
    protected override bool BuildingCanUpgrade { get { return MonsterShopModel.instance.CheckCanUpgrade(false) == 0; } }
    protected override int BuildingLevel { get { return MonsterShopModel.instance.Level; } }

	
	protected override void Awake () {
		base.Awake();
		
		instance = this;
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		// CheckAndShowCanEvolveBubble is hooked to both monster updates and RingShopModel gem
		// count updates, so the evolve bubble refreshes when either changes.
		MonsterShopModel.instance.townTimerUpdateDelegate += TownTimerUpdateHandler;
        MonsterShopModel.instance.buildingUpdateDelegate2 += BuildingUpdateHandler;
		MonsterShopModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
		MonsterShopModel.instance.buildingUpdateDelegate += CheckAndShowUpgradeBubble;
		MonsterShopModel.instance.monsterShopBeansUpdateDelegate += MonsterShopBeansUpdateHandler;
		MonsterShopModel.instance.monsterUpdateDelegate += CheckAndShowCanEvolveBubble;
		RingShopModel.instance.gemCountUpdateDelegate += CheckAndShowCanEvolveBubble;
		
		// Runs after the subscriptions so the new-icon state is set once at load.
		OnTownLoad();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Must mirror Start exactly, or the models would keep calling handlers on a destroyed
		// building.
		MonsterShopModel.instance.townTimerUpdateDelegate -= TownTimerUpdateHandler;
        MonsterShopModel.instance.buildingUpdateDelegate2 -= BuildingUpdateHandler;
		MonsterShopModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
		MonsterShopModel.instance.buildingUpdateDelegate -= CheckAndShowUpgradeBubble;
		MonsterShopModel.instance.monsterShopBeansUpdateDelegate -= MonsterShopBeansUpdateHandler;
		MonsterShopModel.instance.monsterUpdateDelegate -= CheckAndShowCanEvolveBubble;
		RingShopModel.instance.gemCountUpdateDelegate -= CheckAndShowCanEvolveBubble;
	}
	
	public void OnTownLoad(){
		// The new icons show only while Tutorial7 is incomplete and league points are from 70 up
		// to but not including 100, e.g. 70 or 99 shows them and 100 hides them.
		if( !TutorialModel.instance.IsTutorialComplete(TutorialID.Tutorial7) && PlayerModel.instance.leaguePoints >= 70 && PlayerModel.instance.leaguePoints < 100 ){
			monsterIsNewIcon.SetActive(true);
			monsterButtonIsNewIcon.SetActive(true);
			MoveCameraToShop();
		}
		else{
			monsterIsNewIcon.SetActive(false);
			monsterButtonIsNewIcon.SetActive(false);
		}
	}
	
	protected override void GrowButtons (GameObject growButtons){
		// Stays 0 if no branch finds a sprite, and then the button keeps its current sprite.
		int spriteID = 0;
		if(upgradeButtonSprite != null){
			if(MonsterShopModel.instance.Busy){
				spriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
				upgradeButtonSprite.scale = new Vector3(0.8f,0.8f,0.8f);
				RestoreUpgradeButton();
			}
			else { 
				spriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
				upgradeButtonSprite.scale = new Vector3(0.9f,0.9f,0.9f);
				// Masks the check code with 12, so only codes with the 4 or 8 bit set grey the
				// button out. A code of 2 gives 2 & 12 = 0 and leaves the button restored, while 4
				// greys it.
				if(	(MonsterShopModel.instance.CheckCanUpgrade(false) & 12) != 0 ){
					GreyOutUpgradeButton();
				}
				else{
					RestoreUpgradeButton();
				}	
			}
			
			if(spriteID != 0){
				upgradeButtonSprite.spriteId = spriteID;
			}
		}
		// Called after the upgrade sprite is set so the base growth works on the updated button.
		base.GrowButtons (growButtons);
	}
	
	protected override void OpenBuildingPanel(){
		if(MonsterShopPanel.instance != null){
			MonsterShopPanel.instance.Show();
			MonsterShopPanel.instance.LoadPanel();
		}
		
	}
	protected override void OpenBuildingInfo(){
		monsterIsNewIcon.SetActive(false);
		// Collects only when stored beans reach the threshold, for example capacity 1000 at 0.1
		// gives 100, so 150 beans collect. The animation is given the count before
		// EmptyMonsterShopBeans clears it.
		if(MonsterShopModel.instance.monsterShopBeans >= GetMinResourceToCollect()){
			collectResourceScript.DoCollectAnimation(MonsterShopModel.instance.monsterShopBeans);
			MonsterShopModel.instance.EmptyMonsterShopBeans();
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial10);
		}
		else{
			base.OpenBuildingInfo();
		}
	}
	
	/// <summary>
	/// Plays the collect animation with a fixed amount and leaves the model's beans unchanged.
	/// </summary>
	public void DoTestBeanCollection()
	{
		collectResourceScript.DoCollectAnimation(1234);
	}
	
	protected virtual float GetMinResourceToCollect()
	{
		// Minimum beans that allow collection, as a fraction of current capacity, shared by the
		// tap and the bubble.
		return MonsterShopModel.instance.CurrentBeanCapacity * ServerVarsModel.minResourcePercentageToCollect;
	}
	
	private void MonsterShopBeansUpdateHandler()
	{
		//Set the bubble
		int currentStorage = MonsterShopModel.instance.monsterShopBeans;
		// Uses the same threshold as OpenBuildingInfo, so the bubble shows only when a tap would
		// collect.
		bubble.SetBubble(BubbleType.HasResource, currentStorage >= GetMinResourceToCollect());
	}
	
	protected override void EnterButtonHandler (tk2dButton sender){
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		// The tap sound has already played before this null check.
		if(MonsterShopModel.instance == null){
			return;	
		}
		
		// Hatching comes first, and the shop panel opens only when no other town panel is open.
		// The buttons shrink and activeBuilding is cleared in every branch.
		if( MonsterShopModel.instance.CanHatchMonster ){
			PanelModel.instance.CreateMonsterHatchPanel();
			
		} else if ( TownPanel.currentPanel == null ){
			OpenBuildingPanel();
		}
		
		if( buttons != null ){
			StartCoroutine( ShrinkButtons(buttons) );
		}
		
		TownBuilding.activeBuilding = null;
	}
	
	protected override void UpgradeButtonHandler (tk2dButton sender){
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// The base handler runs before any of the branches below.
		base.UpgradeButtonHandler (sender);
		
		// A pending hatch blocks upgrading. Otherwise a busy shop speeds up, a shop below max
		// level opens the upgrade panel, and a max-level shop shows an alert.
		if( MonsterShopModel.instance.CanHatchMonster ){
			string title = "Upgrade";
			string content = "Enter the monster shop to hatch a monster before uprading";
			AlertPanelScript panel = PanelModel.instance.CreateAlertPanel(null,null, title, content);
			panel.SetYesButtonText("Close");	
		}
		else if(MonsterShopModel.instance.Busy){
			//Speed up the upgrade
			MonsterShopModel.instance.SpeedUp();
		}
		else if(MonsterShopModel.instance.Level != MonsterShopModel.instance.maxLevel){
			PanelModel.instance.CreateBuildingUpgradePanel(buildingID);
		}
		else{
			//Max level reached create alert panel with message
			string title = LocalizationModel.instance.GetItemName(buildingID);
			string content = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
			// Puts the building's name in place of the [XXX] placeholder.
			content = GHTool.ReplaceStringInString(content,"[XXX]",LocalizationModel.instance.GetItemName(buildingID ));
			AlertPanelScript panel = PanelModel.instance.CreateAlertPanel(null,null, title, content);
			panel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
		}
	}
	
	/// <summary>
	/// Refreshes the graphic, the title and the level text, then fires the player currency delegate
	/// with false if anything is subscribed to it.
	/// </summary>
	private void BuildingUpdateHandler(bool iUpgrading){
		SetBuildingImage(iUpgrading);
        UpdateLanguage();
		if(upgradeable && buildingLevelText != null){
			buildingLevelText.Text = "" + BuildingLevel;
		}
		if(PlayerModel.instance.playerCurrencyUpdateDelegate != null){
			PlayerModel.instance.playerCurrencyUpdateDelegate(false);	
		}
	}
	
	protected override void SetBuildingImage(bool iUpgrading)
	{
		base.SetBuildingImage(iUpgrading);
		
		//Dirty dirty adjustment!
		Vector3 pos = collectResourceScript.transform.localPosition;
		// Graphic 1 puts the collect effect at y 5.3, and every other graphic uses 6.5.
		if( CurrentBuildingGraphicNo == 1 ){
			pos.y = 5.3f;
		}
		else {
			pos.y = 6.5f;
		}
		collectResourceScript.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Not subscribed here, so it runs only when called from outside. It shows the last hatchable
	/// monster, with '0' added to its ID to name the sprite.
	/// </summary>
	public void CheckAndShowCanHatchBubble()
	{
		//Get all instances of hatchable monsters
		if( MonsterShopModel.instance.CanHatchMonster ){
			List<MonsterID> monsterIDList = MonsterShopModel.instance.HatchableMonsterList;
			MonsterID monsterID = monsterIDList[monsterIDList.Count -1 ];
			
			bubble.SetBubbleWithSprite(BubbleType.CanHatch,true, monsterID.ToString() + '0');
		}
		else{
			bubble.SetBubble(BubbleType.CanHatch,false);
		}	
	}
	
	private void CheckAndShowCanEvolveBubble()
	{
		bubble.SetBubble(BubbleType.CanEvolve,MonsterShopModel.instance.CanEvolveMonster());
	}
	
	private void ItemTimerUpdateHandler(){
		LoadTimer();
	}
	
	private void LoadTimer(){
		// Does nothing while no monster is upgrading.
		if(MonsterShopModel.instance.upgradingMonster != MonsterID.NONE){
			MonsterInfo mi = MonsterShopModel.instance.GetMonsterInfo(MonsterShopModel.instance.upgradingMonster);
			float time = mi.CurrentUpgradeDuration;
			setTimer(time, MonsterShopModel.instance.BusyEndTime, MonsterShopModel.instance.upgradingMonster);
		}
	}
	
	public override void setTimer(float TotalBusyTime, DateTime BusyEndTime){
		// Works only when no monster is upgrading, and then it hides the monster icon box. The
		// other overload handles the opposite case, so only one of them acts at a time.
		if(MonsterShopModel.instance.upgradingMonster != MonsterID.NONE){
			return;
		}
	
		base.setTimer(TotalBusyTime, BusyEndTime);
		if(upgradingMonsterIconBox != null){
			upgradingMonsterIconBox.SetActive(false);
		}
	}
	
	public void setTimer(float TotalBusyTime, DateTime BusyEndTime, MonsterID upgradingMonster){
		if(MonsterShopModel.instance.upgradingMonster == MonsterID.NONE){
			return;
		}
		
		base.setTimer(TotalBusyTime, BusyEndTime);

		
		// Icons update only when the box exists and GetMonsterInfo returns something for the
		// monster.
		if(upgradingMonsterIconBox != null && upgradingMonster != MonsterID.NONE){
			MonsterInfo mi = MonsterShopModel.instance.GetMonsterInfo(upgradingMonster);
			if(mi != null){
				SetTimerIconImage(mi);
			}
		}
	}
	
	public void SetTimerIconImage(MonsterInfo upgradingMonsterInfo){
		upgradingMonsterIconBox.SetActive(true);
		
		if(upgradingMonsterIcon0 != null){
			// Each icon takes the sprite named by the monster ID plus its slot digit, 0 to 2.
			int spriteID = upgradingMonsterIcon0.GetSpriteIdByName(upgradingMonsterInfo.monsterID.ToString() + "0");
			upgradingMonsterIcon0.spriteId = spriteID;
		}
		if(upgradingMonsterIcon1 != null){
			int spriteID = upgradingMonsterIcon1.GetSpriteIdByName(upgradingMonsterInfo.monsterID.ToString() + "1");
			upgradingMonsterIcon1.spriteId = spriteID;
		}
		if(upgradingMonsterIcon2 != null){
			int spriteID = upgradingMonsterIcon2.GetSpriteIdByName(upgradingMonsterInfo.monsterID.ToString() + "2");
			upgradingMonsterIcon2.spriteId = spriteID;
		}
		
		// Shows as many icons as evolution steps reached: 0 shows one icon, 1 shows two and 2
		// shows three. Any other value leaves the icons as they were.
		if(upgradingMonsterInfo.Evolution == 0){
			upgradingMonsterIcon0.gameObject.SetActive(true);
			upgradingMonsterIcon1.gameObject.SetActive(false);
			upgradingMonsterIcon2.gameObject.SetActive(false);
		}else if (upgradingMonsterInfo.Evolution == 1){
			upgradingMonsterIcon0.gameObject.SetActive(true);
			upgradingMonsterIcon1.gameObject.SetActive(true);
			upgradingMonsterIcon2.gameObject.SetActive(false);
		}else if (upgradingMonsterInfo.Evolution == 2){
			upgradingMonsterIcon0.gameObject.SetActive(true);
			upgradingMonsterIcon1.gameObject.SetActive(true);
			upgradingMonsterIcon2.gameObject.SetActive(true);
		}
		
	}
	
	protected override void UpdateLanguage (){
		LocalizationModel model = LocalizationModel.instance;
		if(buildingTitleText != null && model != null){
			model.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow, false);
			// The title is followed by " Lv." and the level, e.g. "Lv.3", and shrunk to fit a
			// width of 5.5.
			GHTool.SizeTextToMaxWidth(buildingTitleText, LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_" + buildingID.ToString()) + " Lv." +MonsterShopModel.instance.Level, 5.5f);
		}
		
		if(monsterButtonIsNewIcon!= null){
			// Only the first SpriteText under the button's new icon gets the localized text.
			SpriteText spriteText = monsterButtonIsNewIcon.GetComponentInChildren<SpriteText>();
			if(spriteText != null){
				LocalizationModel.instance.SetFont(spriteText, LocalizationModel.GHFont.BayformanceShadow, false);
				spriteText.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	}
	
}
