/*
 * Drives the town view of the weapon shop from the WeaponShopModel singleton: the overridden
 * properties read graphic, level and upgrade eligibility from the model, and Start subscribes
 * handlers to the model's update delegates that OnDestroy removes again. Building updates refresh
 * the image, title and level text and re-evaluate the upgrade and can-buy bubbles, while item
 * timer updates go through LoadTimer into the three-argument setTimer. The two setTimer overloads
 * split on whether a weapon is upgrading, so only one of them draws the timer at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeaponShopBuilding : TownBuilding
{
	public GameObject upgradingWeaponIconBox;
	public tk2dSprite upgradingWeaponIcon;
	public tk2dSprite upgradeButtonSprite;
	
	/// <summary>
	/// Assigned in Awake without checking for an earlier instance, so it holds the last building
	/// that awoke.
	/// </summary>
	public static WeaponShopBuilding instance;
	#region Overrides 
	// 用实际等级标识建筑等级。
	protected override int CurrentBuildingGraphicNo { get { return WeaponShopModel.instance.CurrentBuildingGraphics; } }
	// 建筑是否能升级.
	protected override bool BuildingCanUpgrade { get { return WeaponShopModel.instance.CheckCanUpgrade(false) == eErrorCodes.NoError; } }
	// 建筑的等级。
	protected override int BuildingLevel { get { return WeaponShopModel.instance.Level; } }
	
	protected  override void  Awake ()
	{
		base.Awake ();
		instance = this;
	}
	
	protected override void Start ()
	{
		base.Start ();
		// Each += here has a matching -= in OnDestroy; keep the two lists in step so the model
		// never calls into a destroyed building. CheckAndShowCanBuyWeaponBubble is hooked to two
		// delegates, so it reruns on building changes and on weapon ID changes.
		WeaponShopModel.instance.townTimerUpdateDelegate += TownTimerUpdateHandler;
		WeaponShopModel.instance.buildingUpdateDelegate2 += BuildingUpdateHandler;
		WeaponShopModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
		WeaponShopModel.instance.buildingUpdateDelegate += CheckAndShowUpgradeBubble;
		WeaponShopModel.instance.buildingUpdateDelegate += CheckAndShowCanBuyWeaponBubble;
		WeaponShopModel.instance.weaponIDUpdateDelegate += CheckAndShowCanBuyWeaponBubble;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		WeaponShopModel.instance.townTimerUpdateDelegate -= TownTimerUpdateHandler;
		WeaponShopModel.instance.buildingUpdateDelegate2 -= BuildingUpdateHandler;
		WeaponShopModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
		WeaponShopModel.instance.buildingUpdateDelegate -= CheckAndShowUpgradeBubble;
		WeaponShopModel.instance.buildingUpdateDelegate -= CheckAndShowCanBuyWeaponBubble;
		WeaponShopModel.instance.weaponIDUpdateDelegate -= CheckAndShowCanBuyWeaponBubble;
	}
	#endregion
	
	protected override void GrowButtons(GameObject growButtons)
	{
		// If the name lookup yields 0, the id check below leaves the current sprite in place.
		int id = 0;
		if (upgradeButtonSprite != null)
		{
			// 如果在忙碌中，需要将锤子换成钻石图标，0.8缩放
			if(WeaponShopModel.instance.Busy) 
			{
				id = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
				upgradeButtonSprite.scale = new Vector3(0.8f, 0.8f, 0.8f);
				// While busy the button is a speed-up action, so it is restored and never greyed.
				RestoreUpgradeButton();
                
			}
			else 
			{
				id = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
				upgradeButtonSprite.scale = new Vector3(0.9f, 0.9f, 0.9f);
				
				// Only the bits of the fixed mask 12 in the CheckCanUpgrade(false) result grey the
				// button; other error codes leave it restored, unlike BuildingCanUpgrade, which
				// needs NoError outright.
				if((WeaponShopModel.instance.CheckCanUpgrade(false) & (eErrorCodes)12) != eErrorCodes.NoError)
				{
					GreyOutUpgradeButton();
				}
				else
				{
					//Restore the upgrade button
					RestoreUpgradeButton();
				}
			}
			
			if(id != 0)
			{
				upgradeButtonSprite.spriteId = id;
			}
		}
		
		base.GrowButtons(growButtons);
	}
	
	
	#region Override Properties and Events
	protected override void UpgradeButtonHandler (tk2dButton sender)
	{
		base.UpgradeButtonHandler (sender);
		// Base handler runs first; then busy means speed up, below maxLevel opens the upgrade
		// panel, and otherwise an at-max-level alert is shown.
		if(WeaponShopModel.instance.Busy)
		{
			// 加速。
			WeaponShopModel.instance.SpeedUp();
		}
		else if(WeaponShopModel.instance.Level != WeaponShopModel.instance.maxLevel)
		{
			PanelModel.instance.CreateBuildingUpgradePanel(buildingID);
		}
		else 
		{
			// 已经达到了最大等级。
			string title = LocalizationModel.instance.GetItemName(buildingID);
			string message = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
			// Fills the [XXX] placeholder with the same item name used as the title.
			message = GHTool.ReplaceStringInString(message, "[XXX]", LocalizationModel.instance.GetItemName(buildingID));
			AlertPanelScript alert = 
				PanelModel.instance.CreateAlertPanel(null, null, title, message);
			alert.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
		}
	}
	
	protected override void OpenBuildingPanel ()
	{
		if(WeaponShopPanel.instance != null)
		{
			WeaponShopPanel.instance.Show();
			WeaponShopPanel.instance.LoadPanel();
		}
	}
	#endregion
	
	#region Event Handlers
	private void BuildingUpdateHandler(bool iUpgrading)
	{
		SetBuildingImage(iUpgrading);
		
		UpdateLanguage();
		// The level text is only written for upgradeable buildings that have a text object.
		if(upgradeable && buildingLevelText != null)
		{
			buildingLevelText.Text = BuildingLevel.ToString();
		}
	}
	
	private void CheckAndShowCanBuyWeaponBubble()
	{
		List<WeaponID> items = WeaponShopModel.instance.GetAvailableToBuyWeapons();
		if(items.Count > 0)
		{
			// Uses the last weapon in the list; the sprite name is built from the enum's name, so
			// a value named X looks up "WeaponXIcon".
			WeaponID itemId = items[items.Count - 1];
			bubble.SetBubbleWithSprite(BubbleType.CanBuyWeapon, true, "Weapon" + itemId + "Icon");
		}
		else
		{
			bubble.SetBubble (BubbleType.CanBuyWeapon, false);
		}
	}
	
	private void ItemTimerUpdateHandler()
	{
		LoadTimer();
	}
	
	private void LoadTimer()
	{
		// With no weapon upgrading nothing is drawn here; building timers come through the
		// two-argument overload instead.
		if(WeaponShopModel.instance.upgradingWeapon != WeaponID.None_Weapon)
		{
			WeaponInfo info = WeaponShopModel.instance.GetWeaponInfo(WeaponShopModel.instance.upgradingWeapon);
			float TotalBusyTime = info.CurrentUpgradeDuration;
			setTimer(TotalBusyTime, WeaponShopModel.instance.BusyEndTime, WeaponShopModel.instance.upgradingWeapon);
		}
	}
	
	public override void setTimer(float TotalBusyTime, DateTime BusyEndTime)
	{
		// Returns while a weapon upgrade runs, so a building timer call cannot overwrite the
		// weapon timer; otherwise the weapon icon box is hidden.
		if(WeaponShopModel.instance.upgradingWeapon != WeaponID.None_Weapon)
		{
			return;
		}
		
		base.setTimer (TotalBusyTime, BusyEndTime);
		if(upgradingWeaponIconBox != null)
		{
			upgradingWeaponIconBox.SetActive(false);
		}
	}
	
	public void setTimer(float TotalBusyTime, DateTime BusyEndTime, WeaponID upgradingWeapon)
	{
		if(WeaponShopModel.instance.upgradingWeapon == WeaponID.None_Weapon)
		{
			return;
		}
		
		base.setTimer (TotalBusyTime, BusyEndTime);
		
		if(upgradingWeaponIcon != null)
		{
			int spriteID = upgradingWeaponIcon.GetSpriteIdByName("Weapon" + upgradingWeapon + "Icon");
			// The icon box is only shown when the sprite is found and the box exists; otherwise it
			// keeps its current state.
			if( spriteID != 0 && upgradingWeaponIconBox != null )
			{
				upgradingWeaponIconBox.SetActive(true);
				upgradingWeaponIcon.spriteId = spriteID;
			}
		}
	}
	#endregion
	
	#region language & font
	protected override void UpdateLanguage ()
	{
		LocalizationModel localization = LocalizationModel.instance;
		if(buildingTitleText!=null && localization!=null)
		{
			localization.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow, false); 
			// The title is the localized name plus " Lv." and the model's level, for example "...
			// Lv.3" at level 3, sized to a maximum width of 5.5.
			GHTool.SizeTextToMaxWidth(buildingTitleText, LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_" + buildingID) + " Lv." + WeaponShopModel.instance.Level, 5.5f); 
		}
	}
	#endregion
}
