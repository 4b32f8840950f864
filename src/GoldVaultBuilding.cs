/*
 * Drives the town view of the gold vault. It reads level, graphics and stored gold from the
 * GoldVaultModel singleton and turns taps into build, collect or info actions. Start hooks four
 * model delegates and OnDestroy unhooks the same four, so model events refresh the resource
 * bubble, building image, title and upgrade bubble. Upgrade-button taps either speed up a busy
 * upgrade, open the upgrade panel, or show a max-level alert. Awake publishes the component
 * through the static instance field.
 */
using UnityEngine;

public class GoldVaultBuilding : TownBuilding {

	public CollectResourceScript collectResourceScript;
	public tk2dSprite upgradeButtonSprite;
	/// <summary>
	/// Assigned in Awake, so it holds whichever vault component woke last.
	/// </summary>
	public static GoldVaultBuilding instance;

	public GameObject vaultIsNewIcon;
	public GameObject vaultButtonIsNewIcon;

	/// <summary>
	/// Also decides the height of the collect effect in SetBuildingImage.
	/// </summary>
	protected override int CurrentBuildingGraphicNo{ get{return GoldVaultModel.instance.CurrentBuildingGraphics;} }
	/// <summary>
	/// CheckCanUpgrade returns a bit set where 0 means the upgrade is allowed; GrowButtons inspects
	/// individual bits.
	/// </summary>
	protected override bool BuildingCanUpgrade{ get{return GoldVaultModel.instance.CheckCanUpgrade(false) == 0;} }
	protected override int BuildingLevel{ get{return GoldVaultModel.instance.Level;} }

	protected override void Awake ()
	{
		base.Awake ();
		instance = this;
	}

	// Use this for initialization
	protected override void Start () {

		base.Start ();

		GoldVaultModel.instance.townTimerUpdateDelegate += TownTimerUpdateHandler;
		GoldVaultModel.instance.buildingUpdateDelegate2 += BuildingUpdateHandler;
		GoldVaultModel.instance.buildingUpdateDelegate += CheckAndShowUpgradeBubble;
		GoldVaultModel.instance.vaultGoldUpdateDelegate += VaultGoldUpdateHandler;

	}

	
	protected override void OnDestroy () {

		base.OnDestroy ();

		GoldVaultModel.instance.townTimerUpdateDelegate -= TownTimerUpdateHandler;
		GoldVaultModel.instance.buildingUpdateDelegate2 -= BuildingUpdateHandler;
		GoldVaultModel.instance.buildingUpdateDelegate -= CheckAndShowUpgradeBubble;
		GoldVaultModel.instance.vaultGoldUpdateDelegate -= VaultGoldUpdateHandler;

	}


	public void OnTownLoad()
	{

		// The new icons show and the camera moves only while Tutorial5 is unfinished and
		// leaguePoints lies in [60, 90); 75 shows them, 90 hides them.
		if(!TutorialModel.instance.IsTutorialComplete(TutorialID.Tutorial5) 
		   && PlayerModel.instance.leaguePoints >= 60 
		   && PlayerModel.instance.leaguePoints < 90
		){
			vaultIsNewIcon.SetActive(true);
			vaultButtonIsNewIcon.SetActive(true); 

            MoveCameraToShop();

		}
		else
		{
			vaultIsNewIcon.SetActive(false);
			vaultButtonIsNewIcon.SetActive(false);
		}

	}

	protected override void OpenBuildingInfo ()
	{

		vaultIsNewIcon.SetActive(false);

		// At level 0 a tap builds the vault instead of collecting.
		if(GoldVaultModel.instance.Level == 0 ){
			GoldVaultModel.instance.UpgradeBuilding();
		}
		else if(GoldVaultModel.instance.vaultGold >= this.GetMinResourceToCollect()){
			// The animation is given the amount before EmptyVault runs, so these two calls must
			// stay in this order.
			collectResourceScript.DoCollectAnimation(GoldVaultModel.instance.vaultGold);
			GoldVaultModel.instance.EmptyVault();
			
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial9);
		}
		else{
			base.OpenBuildingInfo ();
		}
	}

	/// <summary>
	/// Plays the collect animation with a fixed amount and leaves the model untouched.
	/// </summary>
	public void DoTestGoldCollection(){
		collectResourceScript.DoCollectAnimation(1234);
	}


	protected virtual float GetMinResourceToCollect()
	{
		// Capacity times the server value; a capacity of 1000 and a value of 0.1 give 100.
		return GoldVaultModel.instance.CurrentGoldCapacity * ServerVarsModel.minResourcePercentageToCollect;
	}

	private void VaultGoldUpdateHandler()
	{
		int currentVaultGold = GoldVaultModel.instance.vaultGold;
		// Uses the same threshold as OpenBuildingInfo, so the bubble appears exactly when a tap
		// would collect.
		bubble.SetBubble(BubbleType.HasResource, (currentVaultGold >= GetMinResourceToCollect()) );
	}

    protected override void UpgradeButtonHandler(tk2dButton sender)
    {
		base.UpgradeButtonHandler(sender);

		// Runs on every tap, before the busy check.
		TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial5);
        
		if(GoldVaultModel.instance.Busy)
		{
            // speed up the upgrade
			GoldVaultModel.instance.SpeedUp();
		}
		else
		{
			if (GoldVaultModel.instance.Level != GoldVaultModel.instance.maxLevel)
			{
				// show upgrade panel
				PanelModel.instance.CreateBuildingUpgradePanel(buildingID);
			}
			else
			{
				string title = LocalizationModel.instance.GetItemName(buildingID);
				string text = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
				// Puts the building name in place of the [XXX] placeholder.
				text = GHTool.ReplaceStringInString(text, "[XXX]", LocalizationModel.instance.GetItemName(buildingID));
				AlertPanelScript aPanel = PanelModel.instance.CreateAlertPanel(null, null, title, text);
				aPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
			}
		}
    }

	protected override void GrowButtons(GameObject growButtons){
		
		int spriteId = 0;
		if(upgradeButtonSprite != null){
			if(GoldVaultModel.instance.Busy){
				// While busy the button shows the diamond icon at scale 0.8 and is never greyed.
				spriteId = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
				upgradeButtonSprite.scale = new Vector3(0.8f,0.8f,0.8f);
				RestoreUpgradeButton();
			}
			else{
				spriteId = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
				upgradeButtonSprite.scale = new Vector3(0.9f,0.9f,0.9f);
				
				int upgradeCheckResult = GoldVaultModel.instance.CheckCanUpgrade(false);
				// Greys out when bit 2 or bit 3 (mask 12) is set: a result of 4 greys the button,
				// a result of 2 restores it.
				if( (upgradeCheckResult & (1<<2 | 1<<3)) != 0){
					GreyOutUpgradeButton();
				}
				else{
					RestoreUpgradeButton();
				}
			}
			
			// An id of 0 leaves the current sprite in place.
			if(spriteId != 0){
				upgradeButtonSprite.spriteId = spriteId;
			}
		}
		
		base.GrowButtons( growButtons );
	}

    private void BuildingUpdateHandler(bool iUpgrading)
    {
		SetBuildingImage(iUpgrading);
		UpdateLanguage();

	
		if(upgradeable && buildingLevelText != null){
			buildingLevelText.Text = BuildingLevel.ToString();
		}
				
		// The null check avoids invoking a delegate with no subscribers.
		if(PlayerModel.instance.playerCurrencyUpdateDelegate != null){
			PlayerModel.instance.playerCurrencyUpdateDelegate(false);
		}


	}


	protected override void SetBuildingImage(bool iUpgrading)
	{
		
		base.SetBuildingImage(iUpgrading);

		Vector3 pos = collectResourceScript.transform.localPosition;
		// Graphic 1 places the collect effect at y 5.3, any other at 6.5; x and z stay as they
		// were.
		if (CurrentBuildingGraphicNo == 1) {
			pos.y = 5.3f;
		} else {
			pos.y = 6.5f;
		}

		collectResourceScript.transform.localPosition = pos;
	}


	protected override void UpdateLanguage()
	{
		LocalizationModel lm = LocalizationModel.instance;
		if(buildingTitleText != null && lm != null){
			lm.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow, false);
			// The title is the localized name plus " Lv." and the level, shrunk to fit a width of
			// 5.5.
			GHTool.SizeTextToMaxWidth(buildingTitleText, LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_" + buildingID.ToString()) + " Lv." + GoldVaultModel.instance.Level, 5.5f);
		}
		
		// localize new icon
		if(this.vaultButtonIsNewIcon != null){
			SpriteText tf = vaultButtonIsNewIcon.GetComponentInChildren<SpriteText>();
			if(tf != null){
				LocalizationModel.instance.SetFont(tf, LocalizationModel.GHFont.BayformanceShadow, false);
				tf.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	
		
	}


}
