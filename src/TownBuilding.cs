using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Base behaviour for a tappable town building; subclasses override the graphic number, level and
/// upgrade check, which default to 1, 0 and false.
/// </summary>
public class TownBuilding : MonoBehaviour
{
	public TownPanel townPanel;
	public BuildingID buildingID;
	public bool upgradeable = false;
	
	/// <summary>
	/// Only one building shows its buttons at a time; this holds that building, or null when none
	/// are open.
	/// </summary>
	public static TownBuilding activeBuilding;
	public tk2dButton button;
	public GameObject[] buildingSprites;
	public SpriteText buildingLevelText;
	public SpriteText buildingTitleText;
	public GameObject buttons;
	public tk2dButton infoButton;
	public tk2dButton upgradeButton;
	public tk2dButton enterButton;
	public tk2dSprite upgradeButtonIcon;
	public GameObject buildingTimer;
	public Vector3 buttonsInitialScale = Vector3.zero;
	public float buttonsGrowTime = 0.2f;
	public float buildingButtonOffset = 4.5f;
	
	private Camera sceneCamera;
	private Vector3 buttonDownPos;
	
	/// <summary>
	/// World-unit camera drift allowed between press and release before a release counts as a drag
	/// rather than a tap.
	/// </summary>
	private static float MIN_GAP = 0.4f;
	public FloatingBubbleScript bubble;
	public float lockedAlpha = 0.43f;
	public float lockedBlack = 0.4375f;
	public float timerMoveAmount = 4f;
	
	#region Parent-Specific Properties
	protected virtual int CurrentBuildingGraphicNo {
		get {
			return 1;
		}	
	}
	protected virtual bool BuildingCanUpgrade {
		get {
			return false;	
		}	
	}	
	protected virtual int BuildingLevel {
		get {
			return 0;
		}	
	}
	#endregion	
	
	#region Unity Methods
	protected virtual void Awake() {
	}
	
	protected virtual void Start()
	{
		// These static and singleton subscriptions must be removed in OnDestroy, or destroyed
		// buildings would keep receiving callbacks.
		PlayerModel.instance.playerCurrencyUpdateDelegate += CurrencyUpdateHandler;
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		
		// Runs before the button hookup with iUpgrading false, so every sprite is put in its
		// finished state on load.
		SetBuildingImage(false);
		
		// Confirm and Hook up Button Handlers
		if(button == null)
			button = GetComponent<tk2dButton>();
			
		if(upgradeable)
		{
			if(upgradeButton != null) {
				upgradeButton.ButtonPressedEvent += UpgradeButtonHandler;
			}
				
			if(buildingLevelText != null) {
				// Set Building Level
				buildingLevelText.Text = BuildingLevel.ToString();
			}
		}
		
		if(button != null) {
			button.ButtonDownEvent += ButtonDownHandler;
			button.ButtonUpEvent += ButtonUpHandler;
		}
			
		if(infoButton != null) {
			infoButton.ButtonPressedEvent += InfoButtonHandler;
		}
			
		if(enterButton != null) {
			enterButton.ButtonPressedEvent += EnterButtonHandler;
		}
		
		// Cached here because the tap handlers read it; a press arriving before Start would find
		// it null.
		sceneCamera = Camera.main;
		
		// Set Building Title
		UpdateLanguage();
	}

	protected virtual void OnDestroy()
	{
		PlayerModel.instance.playerCurrencyUpdateDelegate -= CurrencyUpdateHandler;
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
	}
	#endregion

	#region Open/Close Closed Methods
	private void ButtonDownHandler(tk2dButton sender)
	{
		buttonDownPos = sceneCamera.transform.position;
	}
	
	private void ButtonUpHandler(tk2dButton sender)
	{
		// Compares camera positions, not touch positions, so panning the town between down and up
		// cancels the tap.
		Vector3 moveAmount = sceneCamera.transform.position - buttonDownPos;
		if(Mathf.Abs(moveAmount.x) > MIN_GAP || Mathf.Abs(moveAmount.y) > MIN_GAP)
			return;	//excessive drag, ignore
		
		// Stopping first restarts the bounce on rapid taps instead of stacking two scale
		// coroutines.
		StopCoroutine("PlayScaleAnim");
		StartCoroutine("PlayScaleAnim");
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		OpenBuildingInfo();
	}
	
	/// <summary>
	/// Tapping the open building closes its buttons, and tapping another closes the old one before
	/// opening this one, keeping activeBuilding to at most one.
	/// </summary>
	protected virtual void OpenBuildingInfo()
	{
		//  Move the Town Camera
		MoveCameraToShopOffset();
		
		// If there is a building being shown close it is other than my building
		if(activeBuilding != null)
			if(activeBuilding.Equals(this)) // If this building is the active then close it and get out of here
			{
				// Returns before GrowButtons so the same tap does not reopen what it just closed.
				StartCoroutine(ShrinkButtons(buttons));
				activeBuilding = null;
				return;
			}
			else
			{
				StartCoroutine(activeBuilding.ShrinkButtons(activeBuilding.buttons));
				activeBuilding = null;
			}
		
	
		// Show Buttons
		if(buttons != null)
			GrowButtons(buttons);
		
		// Mark ourself as the active building
		activeBuilding = this;
	}
	
	public static void CloseBuildingButtons()
	{
		
	}
	#endregion

	#region Button Handlers
	/// <summary>
	/// Darkens the icon to lockedBlack grey at lockedAlpha opacity; RestoreUpgradeButton undoes it
	/// by setting plain white.
	/// </summary>
	protected virtual void GreyOutUpgradeButton()	// This is done if the building is unupgradeable in some way. 
	{
		if(upgradeButtonIcon != null) {
			Color color = upgradeButtonIcon.color;
			color.a = lockedAlpha;
			color.r = lockedBlack;
			color.g = lockedBlack;
			color.b = lockedBlack;
			upgradeButtonIcon.color = color;
		}
	}
	
	protected void RestoreUpgradeButton()
	{
		if(upgradeButtonIcon != null)
			upgradeButtonIcon.color = Color.white;
	}
	
	protected virtual void UpgradeButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if(buttons != null)
			StartCoroutine(ShrinkButtons(buttons));
		
		activeBuilding = null;
	}
	
	/// <summary>
	/// Info Button handler. Only appear when the building has been built.
	/// </summary>
	/// <param name="sender">
	/// A <see cref="tk2dButton"/>
	/// </param>
	protected virtual void InfoButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if(TownPanel.currentPanel == null)	//to prevent opening another panel if user holds and releases the button
			OpenInfoPanel();
		
		if(buttons != null)
		{
			StartCoroutine(ShrinkButtons(buttons));
			activeBuilding = null;
		}
	}
	
	/// <summary>
	/// Enter Button Handler. Only appear when the building has been built.
	/// </summary>
	/// <param name="sender">
	/// A <see cref="tk2dButton"/>
	/// </param>
	protected virtual void EnterButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if(TownPanel.currentPanel == null)	//to prevent opening another panel if user holds and releases the button
			OpenBuildingPanel();
		
		if(buttons != null)
			StartCoroutine(ShrinkButtons(buttons));
		
		activeBuilding = null;
	}
	#endregion

	#region BuildingButton Handlers
	protected virtual void GrowButtons(GameObject growButtons)
	{
		if(growButtons != null && !growButtons.activeSelf) {
			//animate buttons popping up
			growButtons.SetActive(true);
			
			//move the building timer
			moveTimerUp();
			
			GHTool.Scale(growButtons, buttonsInitialScale, new Vector3(1f, 1f, 1f), buttonsGrowTime);
		}
	}
	
	/// <summary>
	/// Coroutine: the buttons stay active until the shrink time elapses, so callers must start it
	/// with StartCoroutine or nothing happens.
	/// </summary>
	public IEnumerator ShrinkButtons(GameObject shrinkButtons)
	{
		// Skips already hidden buttons, so the timer is not moved down twice.
		if(shrinkButtons != null && shrinkButtons.activeSelf) {
			
			moveTimerDown();
			
			GHTool.Scale(shrinkButtons, new Vector3(1f, 1f, 1f), buttonsInitialScale, buttonsGrowTime);
			
			yield return new WaitForSeconds(buttonsGrowTime);

			shrinkButtons.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides at once without the scale animation; it does not check whether the buttons were shown,
	/// and unlike ShrinkButtons it does not check for null.
	/// </summary>
	public void ShrinkButtonsImmediate(GameObject shrinkButtons)
	{	
		moveTimerDown();//place timer back down
		shrinkButtons.SetActive(false);
	}
	#endregion
	
	#region Open Panel Methods
	protected virtual void OpenBuildingPanel()
	{
		if(townPanel != null) {
			townPanel.Show();
			townPanel.LoadPanel();
		}
	}
	
	public virtual void OpenInfoPanel()
	{
		PanelModel.instance.CreateBuildingInfoPanel(buildingID);
	}
	#endregion
	
	#region Camera methods
	public void MoveCameraToShop()
	{
		if(TownManager.instance != null)
			TownManager.instance.GoToPosition(gameObject.transform.position, 0.5f);
	}
	
	/// <summary>
	/// Pans only as far as needed to bring the building plus buildingButtonOffset inside the view,
	/// keeping 3.5 units from the edge. Example: orthographicSize 10 and aspect 1.5 give a half
	/// width of 15 and an allowed reach of 11.5 from the camera centre.
	/// </summary>
	public void MoveCameraToShopOffset() 
	{
		if(TownManager.instance != null && MainCameraScript.instance != null && MainCameraScript.instance.camera != null) {
			//set the position of the camera on top of the shop
			Camera mainCam = MainCameraScript.instance.camera;
			float camHalfWidth = mainCam.orthographicSize * mainCam.aspect;	//full width = orthographicSize * 2 * aspect ratio
			float junkMargin = 3.5f; // I don't know why if I remove this, I get off-by-one
			float camHalfWidthMod = camHalfWidth - junkMargin;
			
			float xCamPos = mainCam.transform.position.x;
			 
			//as long as the estimated center is not the shop's position, then we need to pan the camera towards the shop
			if(xCamPos + camHalfWidthMod < gameObject.transform.position.x + buildingButtonOffset) {
				Vector3 moveToPosition = new Vector3(gameObject.transform.position.x+buildingButtonOffset - camHalfWidthMod, gameObject.transform.position.y, 0f);
				TownManager.instance.GoToPosition(moveToPosition, 0.5f);
			} else if(xCamPos - camHalfWidthMod > gameObject.transform.position.x - buildingButtonOffset) {
				Vector3 moveToPosition = new Vector3(gameObject.transform.position.x-buildingButtonOffset + camHalfWidthMod, gameObject.transform.position.y, 0f);
				TownManager.instance.GoToPosition(moveToPosition, 0.5f);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Given the building level, activate the right buildings
	/// </summary>
	/// <param name="iUpgrading">
	/// A <see cref="System.Boolean"/> whether the building is being upgraded right now
	/// </param>
	protected virtual void SetBuildingImage(bool iUpgrading)
	{
		if(buildingSprites == null)
			return;
		
		for(int i = 0; i < buildingSprites.Length; i++) {
			if(buildingSprites[i] != null) {
				if(iUpgrading && i == CurrentBuildingGraphicNo - 1 && !buildingSprites[i].activeSelf) {
					buildingSprites[i].SetActive(true);
					if(buildingSprites[i].GetComponent<UpgradeBuildingScript>()) {
						// Play the upgrade animation
						buildingSprites[i].GetComponent<UpgradeBuildingScript>().PlayAnimation();	
					}	
				} else if(i < CurrentBuildingGraphicNo) {
					buildingSprites[i].SetActive(true);
					if(buildingSprites[i].GetComponent<UpgradeBuildingScript>()) {
						// Put the building in its final state
						buildingSprites[i].GetComponent<UpgradeBuildingScript>().SetToFinish();
					}
				} else {
					buildingSprites[i].SetActive(false);
				}
			}
		}
		
		if(bubble != null) {
			// The bubble sits lower over the first graphic than over the later ones.
			if(CurrentBuildingGraphicNo == 1) {
				bubble.setY(5.3f);
			} else {
				bubble.setY(6.5f);
			}
		}
	}

	/// <summary>
	/// Updates changes to whether or not the player can upgrade building
	/// </summary>
	/// <param name="currencyUpdateWait">
	/// A <see cref="System.Boolean"/>
	/// </param>
	protected virtual void CurrencyUpdateHandler(bool currencyUpdateWait)
	{
		CheckAndShowUpgradeBubble();
	}
	
	protected void CheckAndShowUpgradeBubble()
	{
		// bubble is null-checked here, as in SetBuildingImage.
		if(bubble != null)
			bubble.SetBubble(BubbleType.CanUpgrade, BuildingCanUpgrade);
	}
	
	protected IEnumerator PlayScaleAnim() {
		GHTool.ScaleTo(gameObject, Vector3.one*1.1f, 0.1f);
		yield return new WaitForSeconds(0.1f);
		
		GHTool.ScaleTo(gameObject, Vector3.one, 0.1f);
	}
	
	/// <summary>
	/// Whenever the building timer is updated, this function is called to update the timer graphic
	/// </summary>
	/// <param name="BuildingName">
	/// A <see cref="BuildingID"/>
	/// </param>
	/// <param name="TotalBusyTime">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <param name="BusyEndTime">
	/// A <see cref="DateTime"/>
	/// </param>
	protected void TownTimerUpdateHandler(BuildingID BuildingName, float TotalBusyTime, DateTime BusyEndTime) {
		if(upgradeable && BuildingName == buildingID)
			setTimer(TotalBusyTime, BusyEndTime);
	}
	
	public virtual void setTimer(float TotalBusyTime, DateTime BusyEndTime) {
		// Show My Own timer
		if(buildingTimer != null) {
			UpgradeTimer myBTimer = buildingTimer.GetComponent<UpgradeTimer>();
			if(myBTimer != null)
				myBTimer.StartTimer(TotalBusyTime, BusyEndTime);
			
			// Starting the timer also parks it at y = -7 in world space; moveTimerUp and
			// moveTimerDown shift it from there by timerMoveAmount.
			Vector3 hideTimer = buildingTimer.transform.position;
			hideTimer.y = -7f;
			buildingTimer.transform.position = hideTimer;
		}
	}
	
	private void moveTimerUp() {
		if(buildingTimer != null) {
			// The position is saved and written back right after the tween starts, so the tween
			// starts from the current spot and the Vector3 itself is never applied.
			Vector3 timerPos = buildingTimer.transform.position;
			GHTool.MoveBy(buildingTimer, new Vector3(0f, timerMoveAmount, 0f), buttonsGrowTime);
			buildingTimer.transform.position = timerPos;
		}
	}
	
	private void moveTimerDown() {
		if(buildingTimer != null) {
			Vector3 timerPos = buildingTimer.transform.position;
			GHTool.MoveBy(buildingTimer, new Vector3(0f, -timerMoveAmount, 0f), buttonsGrowTime);
			buildingTimer.transform.position = timerPos;
		}
	}
	
	/// <summary>
	/// Updates changes to the player's language
	/// </summary>
	protected virtual void UpdateLanguage()
	{	
		LocalizationModel lm = LocalizationModel.instance;
		
		//set up title
		if(buildingTitleText != null && lm != null) {
			lm.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow, false);
			// The key is built from the enum name, for example BUILDING_TITLE_ followed by the
			// buildingID, and the text is fitted to 5.5 units wide.
			GHTool.SizeTextToMaxWidth(buildingTitleText, LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_"+buildingID)
				, 5.5f);
		}	
	}
}
