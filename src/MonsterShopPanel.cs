/*
 * Runs the town panel for the monster shop: it lays out one button per slot and lets the player
 * pick a monster, then act on it through a small pop-up of info, select and upgrade buttons. It
 * takes its data from MonsterShopModel.instance, and that model's timer and building events
 * refresh the upgrade timer and the title. Two fields hold selection state: selectedMonster is the
 * monster whose pop-up is open and is cleared after every action. newSelectedMonster is the
 * pending choice of active monster, which goes to the model only when the panel hides. LoadPanel
 * must run before any buttons exist, and Start must run before LoadPanel because it creates the
 * button dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterShopPanel : TownPanel
{
	public static MonsterShopPanel instance;
	public tk2dButton upgradeShopButton;
	public GameObject monsterButton;
	public GameObject monsterButtonGOs;
	public Transform[] monsterButtonPositions;
	public GameObject monsterButtonPrefab;
	public UpgradeTimer monsterTimer;
	public GameObject pawsCount;
	/// <summary>
	/// Monster whose pop-up buttons are showing; MonsterID.None means the pop-up is closed or
	/// closing.
	/// </summary>
	private MonsterID selectedMonster;
	/// <summary>
	/// Choice made with the select button but not yet sent to the model; it overrides the model's
	/// selection until Hide commits it.
	/// </summary>
	private MonsterID newSelectedMonster;
	/// <summary>
	/// Maps each placed monster to its button so a single button can be refreshed; every empty slot
	/// writes the None key, so only the last empty slot stays in the map.
	/// </summary>
	private Dictionary<MonsterID, MonsterShopButton> monsterButtonDictionary;
	
	public GameObject infoButtons;
	public tk2dButton infoButton;
	public tk2dButton selectButton;
	public tk2dButton upgradeButton;
	public tk2dSprite upgradeButtonSprite;
	
	/// <summary>
	/// Scale the pop-up grows from and shrinks back to; it always grows to 0.7 on every axis.
	/// </summary>
	public Vector3 buttonsInitialScale = Vector3.zero;
	public float buttonsGrowTime = 0.2f;
	
	/// <summary>
	/// Alpha and grey level (applied to red, green and blue) for a greyed-out upgrade button.
	/// </summary>
	public float lockedAlpha = 0.43f;
	public float lockedBlack = 0.4375f;
	
	#region Overriden_Methods
	private void Awake()
	{
		instance = this;
	}
	
	protected override void Start()
	{
		base.Start();
		monsterButtonDictionary = new Dictionary<MonsterID, MonsterShopButton>();
		// Unsubscribed in OnDestroy, because the localization delegate is static and would
		// otherwise keep calling a destroyed panel.
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		MonsterShopModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
		MonsterShopModel.instance.buildingUpdateDelegate += BuildingUpdateHandler;
		UpdateLanguage();
	}
	
	private void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		MonsterShopModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
		MonsterShopModel.instance.buildingUpdateDelegate -= BuildingUpdateHandler;	
	}
	#endregion
	
	#region LoadPanel
	public override void LoadPanel()
	{
		// The loaded guard stops a second call from adding the button handlers twice and creating
		// a duplicate set of monster buttons.
		if (loaded)
		{
			return;
		}
		
		base.LoadPanel();	
		
		// Button hit tests use the HUD camera when one exists and fall back to the main camera
		// otherwise.
		Camera viewCam = Camera.main;
		if (HUD.instance != null && HUD.instance.hudCamera != null)
		{
			viewCam = HUD.instance.hudCamera;
		}
		
		if (infoButton != null)
		{
			infoButton.ButtonPressedEvent += InfoButtonHandler;
			infoButton.viewCamera = viewCam;
		}
		
		if (selectButton != null)
		{
			selectButton.ButtonPressedEvent += SelectButtonHandler;
			selectButton.viewCamera = viewCam;
		}
		
		if (upgradeButton != null)
		{
			upgradeButton.ButtonPressedEvent += UpgradeButtonHandler;
			upgradeButton.viewCamera = viewCam;
		}
		
		LoadMonters();
		LoadTimer();
	}
	
	/// <summary>
	/// Walks the slot positions in order and gives each one the next ID from the model, until the
	/// IDs run out. With 3 IDs and 5 positions, slots 0 to 2 take the IDs and slots 3 and 4 are
	/// empty. An ID that is hidden (no info, level -1, or Sabertooth) still uses up its slot, which
	/// stays empty.
	/// </summary>
	public void LoadMonters()
	{
		if (monsterButtonPositions != null)
		{
			List<MonsterID> monsterIDs = MonsterShopModel.instance.allMonsterIDs;
			int monsterCount = monsterIDs.Count;
			
			Camera viewCam = Camera.main;
			if (HUD.instance != null && HUD.instance.hudCamera != null)
			{
				viewCam = HUD.instance.hudCamera;
			}
			int monstersCreated = 0;
			for (int i = 0; i < monsterButtonPositions.Length; i++)
			{
				if (monstersCreated < monsterCount)
				{
					MonsterInfo monInfo = MonsterShopModel.instance.GetMonsterInfo(monsterIDs[monstersCreated]);
					if (monInfo != null && monInfo.Level != -1 && monsterIDs[monstersCreated] != MonsterID.Sabertooth)
					{
						CreateMonsterButton(monsterButtonPositions[i], monsterIDs[monstersCreated], viewCam);
					}
					else
					{
						CreateMonsterButton(monsterButtonPositions[i], MonsterID.None, viewCam);			
					}
			
					monstersCreated++;
				}
				else
				{
					CreateMonsterButton(monsterButtonPositions[i], MonsterID.None, viewCam);
				}
			}
		}	
	}
	
	private void CreateMonsterButton(Transform buttonParent, MonsterID buttonMonsterID, Camera hudCamera)
	{
		// The world position is set before parenting, and the transform.parent assignment keeps
		// that world position, so the button lands exactly on its slot.
		GameObject monsterButton = (GameObject)Instantiate(monsterButtonPrefab);
		
		if (monsterButton != null)
		{
			monsterButton.transform.position = buttonParent.position;
			monsterButton.transform.parent = buttonParent;
			MonsterShopButton monShopButton = monsterButton.GetComponent<MonsterShopButton>();
			
			if (monShopButton != null)
			{
				monShopButton.SetMonsterID(buttonMonsterID);
				monsterButtonDictionary[buttonMonsterID] = monShopButton;
			}
			
			tk2dButton button = monsterButton.GetComponent<tk2dButton>();
			if (button != null)
			{
				button.ButtonPressedEvent += MonsterButtonHandler;
				button.viewCamera = hudCamera;
			}
		}
	}
	#endregion
	
	#region Button_Handler
	private void BuildingUpdateHandler()
	{
		UpdateLanguage();
	}
	
	/// <summary>
	/// Tapping an empty slot does nothing. Tapping the open monster again closes the pop-up. A
	/// monster at level 0 opens the info (buy) panel in place of the pop-up. Any other monster
	/// becomes selected, and the pop-up moves over its button and grows.
	/// </summary>
	private void MonsterButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		MonsterID preButtonMonsterID = MonsterID.None;
		MonsterShopButton preMonsterButton = sender.gameObject.GetComponent<MonsterShopButton>();
		
		if (preMonsterButton != null)
		{
			preButtonMonsterID = preMonsterButton.buttonMonsterID;
		}
		
		if (preButtonMonsterID != MonsterID.None)
		{
			if (preButtonMonsterID == selectedMonster || preButtonMonsterID == MonsterID.None)
			{
				selectedMonster = MonsterID.None;
				
				if (infoButtons != null)
				{
					StartCoroutine(ShrinkButtons(infoButtons));
				}
				
			}
			else
			{
				MonsterInfo monInfo = MonsterShopModel.instance.GetMonsterInfo(preButtonMonsterID);
				
				if (monInfo != null)
				{
					if (monInfo.Level == 0)
					{
						//Bring up buy panel
						PanelModel.instance.CreateMonsterInfoPanel(monInfo.monsterID, false);
						StartCoroutine(ShrinkButtons(infoButtons));
						selectedMonster = MonsterID.None;
					}
					else if (infoButtons != null)
					{
						selectedMonster = preButtonMonsterID;
						SetButtons();
						Vector3 panelPOS = sender.gameObject.transform.position;
						// Only x and y come from the tapped button; the pop-up keeps its own z so
						// its depth order is unchanged.
						panelPOS.z = infoButtons.transform.position.z;	
						infoButtons.transform.position = panelPOS;
						GrowButtons(infoButtons);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Picks the upgrade button icon in priority order: the diamond speed-up icon while this
	/// monster is the one upgrading, buy at level 0, evolve at the current evolution cap when
	/// further evolution and levels remain, and upgrade otherwise.
	/// </summary>
	private void SetButtons()
	{
		if (upgradeButtonSprite != null)
		{
			MonsterInfo monInfo = MonsterShopModel.instance.GetMonsterInfo(selectedMonster);
			
			if (monInfo != null)
			{
				// Resets any earlier grey tint first, so only the plain upgrade branch can leave
				// the button greyed.
				ColourUpgradeButton();
				
				if (MonsterShopModel.instance.Busy && MonsterShopModel.instance.upgradingMonster == selectedMonster)
				{		
					int diamondSpriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
					upgradeButtonSprite.spriteId = diamondSpriteID;
				}
				else if (monInfo.Level == 0)
				{
					int buySpriteID = upgradeButtonSprite.GetSpriteIdByName("shopBuy");
					upgradeButtonSprite.spriteId = buySpriteID;
				}
				else if (monInfo.Level == monInfo.CurrentEvolutionMaxLevel && monInfo.Evolution < MonsterInfo.MaxEvolution && monInfo.Level < monInfo.maxLevel)
				{
					int evolveSpriteID = upgradeButtonSprite.GetSpriteIdByName("shopEvolve");
					upgradeButtonSprite.spriteId = evolveSpriteID;
				}	
				else 
				{
					int upgradeSpriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
					upgradeButtonSprite.spriteId = upgradeSpriteID;
					MonsterInfo minfo = MonsterShopModel.instance.GetMonsterInfo(selectedMonster);
					
					// Greys the button when the upgrade check result shares any bit with the mask
					// 12; the button can still be pressed.
					if (minfo != null && (minfo.CheckCanUpgrade(false) & 12) != 0)
					{
						GreyOutUpgradeButton();		
					}
					else
					{
						ColourUpgradeButton();
					}
				}
			}
		}
	}
	
	protected virtual void GreyOutUpgradeButton()
	{
		if (upgradeButtonSprite != null)
		{
			Color buttonColor = upgradeButtonSprite.color;
			buttonColor.a = lockedAlpha;
			buttonColor.r = lockedBlack;
			buttonColor.g = lockedBlack;
			buttonColor.b = lockedBlack;
			upgradeButtonSprite.color = buttonColor;
		}
	}
	
	protected virtual void ColourUpgradeButton()
	{
		if (upgradeButtonSprite != null)
		{
			upgradeButtonSprite.color = Color.white;
		}	
	}
	
	/// <summary>
	/// Fills the localized requirement text, with [XXX] replaced by the monster's enum name and
	/// [YYY] by the shop level, then shows it in an alert with a close button.
	/// </summary>
	private void DisplayLockedPanel(MonsterID lockedMonster, int shopLevel)
	{																												
		string lockTitle = "LOCKED_MONSTER";
		string lockDescript = LocalizationModel.instance.GetLocalizedString("UNLOCKED_MONSTER_REQ");
		lockDescript = GHTool.ReplaceStringInString(lockDescript, "[XXX]",lockedMonster.ToString());
		lockDescript = GHTool.ReplaceStringInString(lockDescript, "[YYY]",shopLevel.ToString());
		
		AlertPanelScript lockPanel = PanelModel.instance.CreateAlertPanel(null, null, lockTitle, lockDescript);
		lockPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
	
	}
	
	private void InfoButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// The tap sound plays even when no monster is selected.
		if (selectedMonster == MonsterID.None)
		{
			return;
		}
		PanelModel.instance.CreateMonsterInfoPanel(selectedMonster, false);
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	/// <summary>
	/// Records the open monster as the pending active monster and refreshes two buttons: the new
	/// one and the one that was active before (the earlier pending choice, or else the model's).
	/// isMonsterSelected now gives a different answer for each.
	/// </summary>
	private void SelectButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if (selectedMonster != MonsterID.None)
		{
			MonsterID preID = MonsterID.None;
			
			if (newSelectedMonster != MonsterID.None)
			{
				preID = newSelectedMonster;
			}
			else
			{
				preID = MonsterShopModel.instance.selectedMonster;
			}
			
			newSelectedMonster = selectedMonster;
			
			SetUpMonsterButton(newSelectedMonster);
			SetUpMonsterButton(preID);	
		}
		
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));

	}
	
	/// <summary>
	/// Reports the active monster, with a pending choice taking precedence over the model's stored
	/// selection.
	/// </summary>
	public bool isMonsterSelected(MonsterID checkMonster)
	{
		if (newSelectedMonster == MonsterID.None)
		{
			return MonsterShopModel.instance.selectedMonster == checkMonster; 
		}
		else
		{
			return newSelectedMonster == checkMonster;
		}
	}
	
	private void SetUpMonsterButton(MonsterID buttonID)
	{
		// Skips None and monsters that have no live button, so refreshing an empty slot or a
		// destroyed button does nothing.
		if (buttonID != MonsterID.None && monsterButtonDictionary.ContainsKey(buttonID) && monsterButtonDictionary[buttonID] != null)
		{
			monsterButtonDictionary[buttonID].SetUpMonsterButton();
		}
	}
	
	/// <summary>
	/// Checks in this order. While the monster is below max level and needs a higher shop level
	/// than the current one, a requirement alert shows. Example: upgrade unlock level 5 with shop
	/// level 4 gives the alert. Otherwise, if this monster is already upgrading, it is sped up at
	/// once. Below max level, the upgrade panel opens. At max level, an alert shows. Each path ends
	/// with the pop-up closed.
	/// </summary>
	private void UpgradeButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if (selectedMonster != MonsterID.None)
		{
			MonsterInfo monInfo = MonsterShopModel.instance.GetMonsterInfo(selectedMonster);
			
			if (monInfo != null)
			{
				
				if (monInfo.Level < monInfo.maxLevel && monInfo.CurrentUpgradeUnlockLevel > MonsterShopModel.instance.Level)
				{
					string lockTitle = LocalizationModel.instance.GetItemName(selectedMonster);
					string lockDescript = LocalizationModel.instance.GetLocalizedString("REQ_NOT_MET");
					lockDescript = GHTool.ReplaceStringInString(lockDescript, "[XXX]",LocalizationModel.instance.GetItemName(selectedMonster));
					lockDescript = GHTool.ReplaceStringInString(lockDescript, "[YYY]", LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_MonsterShop"));
					// The alert fills [XXX] with the monster name, [YYY] with the shop title and
					// [ZZZ] with the required shop level.
					lockDescript = GHTool.ReplaceStringInString(lockDescript, "[ZZZ]", monInfo.CurrentUpgradeUnlockLevel + string.Empty);
					
					AlertPanelScript lockPanel = PanelModel.instance.CreateAlertPanel(null, null, lockTitle, lockDescript);
					lockPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
					
					selectedMonster = MonsterID.None;
					StartCoroutine(ShrinkButtons(infoButtons));
				}
				else if (selectedMonster != MonsterID.None)
				{
					if (MonsterShopModel.instance.Busy && MonsterShopModel.instance.upgradingMonster == selectedMonster && monInfo.Level < monInfo.maxLevel)
					{
						MonsterShopModel.instance.SpeedUp();
						StartCoroutine(ShrinkButtons(infoButtons));
						selectedMonster = MonsterID.None;
					}
					else if (monInfo.Level < monInfo.maxLevel)
					{
						PanelModel.instance.CreateMonsterUpgradePanel(monInfo.monsterID);
						StartCoroutine(ShrinkButtons(infoButtons));
						selectedMonster = MonsterID.None;
					}
					else
					{
						string lockTitle = LocalizationModel.instance.GetItemName(selectedMonster);
						string lockDescript = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
						lockDescript = GHTool.ReplaceStringInString(lockDescript, "[XXX]",LocalizationModel.instance.GetItemName(selectedMonster));
							
						AlertPanelScript lockPanel = PanelModel.instance.CreateAlertPanel(null, null, lockTitle, lockDescript);
						lockPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
						selectedMonster = MonsterID.None;
						StartCoroutine(ShrinkButtons(infoButtons));
					}
				}
				else
				{
					selectedMonster = MonsterID.None;
					StartCoroutine(ShrinkButtons(infoButtons));
				}
			}
		}
	}
	
	/// <summary>
	/// Callbacks from the upgrade, speed-up and evolve panels act on selectedMonster as it stands
	/// when they fire, then close the pop-up.
	/// </summary>
	public void UpgradePanelYesButtonHandler(PanelScript sender)
	{
		MonsterShopModel.instance.UpgradeMonster(selectedMonster);
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	public void UpgradePanelInstantButtonHandler(PanelScript sender)
	{
		MonsterInfo buildingInfo = MonsterShopModel.instance.GetMonsterInfo(selectedMonster);
	
		if (buildingInfo != null)
		{
			buildingInfo.InstantUpgrade();
		}
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	public void SpeedUpPanelYesButtonHandler(PanelScript sender)
	{
		MonsterShopModel.instance.SpeedUp();
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	public void EvolvePanelYesButtonHandler(PanelScript sender)
	{
		MonsterShopModel.instance.EvolveMonster(selectedMonster);
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	public void UpgradePanelNoButtonHandler(PanelScript sender)
	{
		selectedMonster = MonsterID.None;
		StartCoroutine(ShrinkButtons(infoButtons));
	}
	
	/// <summary>
	/// Activates the pop-up before scaling, so the grow animation is visible from its first frame.
	/// </summary>
	private void GrowButtons(GameObject growButtons)
	{
		if (growButtons != null)
		{
			growButtons.SetActive(true);
			GHTool.Scale(growButtons, buttonsInitialScale, new Vector3(0.7f,0.7f,0.7f), buttonsGrowTime);	
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. It waits the full scale time before deactivating, so the shrink
	/// animation plays out first. It does nothing if the pop-up is already inactive, which lets it
	/// be called freely on every close path.
	/// </summary>
	private IEnumerator ShrinkButtons(GameObject shrinkButtons)
	{
		if (shrinkButtons != null && shrinkButtons.activeSelf == true)
		{
			GHTool.Scale(shrinkButtons, new Vector3(0.7f,0.7f,0.7f), buttonsInitialScale, buttonsGrowTime);
			yield return new WaitForSeconds(buttonsGrowTime);
			shrinkButtons.SetActive(false);
		}
	}
	#endregion
	
	#region Item_Upgrade_Timer_Handler
	private void ItemTimerUpdateHandler()
	{
		LoadTimer();
	}
	
	/// <summary>
	/// While a monster is upgrading, the timer gets that monster's current upgrade duration and the
	/// model's end time. Otherwise the timer is only told to update itself.
	/// </summary>
	private void LoadTimer()
	{
		if (MonsterShopModel.instance.upgradingMonster != MonsterID.None)
		{
			MonsterInfo monInfo = MonsterShopModel.instance.GetMonsterInfo(MonsterShopModel.instance.upgradingMonster);
			
			float totalTime = monInfo.CurrentUpgradeDuration;
			
			setTimerToMonster(MonsterShopModel.instance.upgradingMonster, totalTime, MonsterShopModel.instance.BusyEndTime);
		}
		else
		{
			monsterTimer.UpdateTimer();
		}
	}
	
	public void setTimerToMonster(MonsterID upgradingMonster, float totalTime, System.DateTime endTime)
	{
		// monsterTimer is itself an UpgradeTimer, so this lookup returns that same component.
		UpgradeTimer upgradeTimer = this.monsterTimer.GetComponent<UpgradeTimer>();
		
		if (upgradeTimer != null)
		{
			upgradeTimer.StartTimer(totalTime,endTime);
		}
		
		MonsterShopButton[] monsterButtons = this.gameObject.GetComponentsInChildren<MonsterShopButton>();
	
		foreach(MonsterShopButton monTemp in monsterButtons)
		{	
			// Moves the timer over the upgrading monster's button, using the button's x and y and
			// keeping the timer's own z.
			if(monTemp.buttonMonsterID == upgradingMonster)
			{
				Vector3 panelPOS = this.monsterTimer.transform.position;
				panelPOS = monTemp.gameObject.transform.position;
				panelPOS.z = this.monsterTimer.transform.position.z;	
				this.monsterTimer.transform.position = panelPOS;
			}
		}
	}
	#endregion
	
	#region Show/Hide,_Update_Language
	public override void Show()
	{
		base.Show();
		// Rebuilds every monster button each time the panel opens, so changes made while it was
		// hidden show up.
		foreach (MonsterShopButton button in monsterButtonGOs.GetComponentsInChildren<MonsterShopButton>())
		{
			button.SetUpMonsterButton();
		}		
	}
	
	public override void Hide()
	{
		// Commits the pending choice to the model before clearing it; after this,
		// isMonsterSelected falls back to the model's value.
		if (newSelectedMonster != MonsterID.None)
		{
			MonsterShopModel.instance.SelectMonster(newSelectedMonster);
			newSelectedMonster = MonsterID.None;
		}
		selectedMonster = MonsterID.None;
		
		StartCoroutine(ShrinkButtons(infoButtons));
		
		base.Hide();
	}
	
	private void UpdateLanguage()
	{
		LocalizationModel lang = LocalizationModel.instance;
		lang.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);

		// The title shows the shop level as well, which is why building updates also call this
		// method.
		panelLabel.Text = lang.GetLocalizedString("BUILDING_TITLE_MonsterShop") + " Lv." + MonsterShopModel.instance.Level;

	}
	#endregion
}
