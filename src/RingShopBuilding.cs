/*
 * Connects the town's ring shop building to RingShopModel. It reads level, graphics and upgrade
 * state from the model, and it subscribes six handlers to model delegates in Start and removes
 * them in OnDestroy. Those handlers refresh the building image, the level text, three notification
 * bubbles and a busy timer that shows the ring being welded. Awake publishes the static instance
 * before Start wires the handlers and hides the "new" icons.
 */
using UnityEngine;

public class RingShopBuilding : TownBuilding {
	public GameObject weldingRingIconBox;
	
	public tk2dSprite weldingRingIconTop;
	public tk2dSprite weldingRingIconBottom;
	
	public tk2dSprite upgradeButtonSprite;
	
	public GameObject ringIsNewIcon;
	
	public GameObject ringButtonIsNewIcon;
	
	/// <summary>
	/// Set by CheckAndShowCanWeldBubble to the colour it picked; it keeps its old value when no gem
	/// qualifies.
	/// </summary>
	public GemColor canWeldRingColor;
	
	/// <summary>
	/// Assigned in Awake, so the most recently woken building replaces any earlier one.
	/// </summary>
	public static RingShopBuilding instance;
	
	protected override int CurrentBuildingGraphicNo {
		get { return RingShopModel.instance.CurrentBuildingGraphics; }
	}
	
	protected override bool BuildingCanUpgrade {
		// Upgradeable only when the result is exactly Yes; GrowButtons tests the same result as
		// bit flags.
		get { return (RingShopModel.instance.CheckCanUpgrade(false) == RingShopModel.CanUpgradeResult.Yes); }
	}
	
	protected override int BuildingLevel {
		get { return RingShopModel.instance.Level; }
	}
	
	protected override void Awake() {
		base.Awake();
		instance = this;
	}
	
	protected override void Start() {
		base.Start();
		// Requires RingShopModel.instance to exist by the time Start runs.
		RingShopModel.instance.townTimerUpdateDelegate += TownTimerUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate2 += BuildingUpdateHandler;
		RingShopModel.instance.itemTimerUpdateDelegate += ItemTimerUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate += CheckAndShowUpgradeBubble;
		RingShopModel.instance.playerRingsUpdateDelegate += CheckAndShowRingReadyBubble;
		RingShopModel.instance.gemCountUpdateDelegate += CheckAndShowCanWeldBubble;
		OnTownLoad();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Each removal mirrors a subscription in Start, so the model stops calling into a
		// destroyed building.
		RingShopModel.instance.townTimerUpdateDelegate -= TownTimerUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate2 -= BuildingUpdateHandler;
		RingShopModel.instance.itemTimerUpdateDelegate -= ItemTimerUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate -= CheckAndShowUpgradeBubble;
		RingShopModel.instance.playerRingsUpdateDelegate -= CheckAndShowRingReadyBubble;
		RingShopModel.instance.gemCountUpdateDelegate -= CheckAndShowCanWeldBubble;
	}
	
	public void OnTownLoad() {
		ringIsNewIcon.SetActive(false);
		ringButtonIsNewIcon.SetActive(false);
	}
	
	protected override void OpenBuildingInfo() {
		ringIsNewIcon.SetActive(false);
		base.OpenBuildingInfo();
	}
	
	protected override void GrowButtons(GameObject growButtons) {
		// change upgrade button behavior if: busy, max level, level locked
		int newSpriteID = 0;
		if(upgradeButtonSprite != null) { 
			// While busy the button shows a diamond icon and stays active, because
			// UpgradeButtonHandler then speeds up the current job.
			if(RingShopModel.instance.Busy) {
				newSpriteID = upgradeButtonSprite.GetSpriteIdByName("DiamondIcon");
				upgradeButtonSprite.scale = new Vector3(0.8f, 0.8f, 0.8f);
				RestoreUpgradeButton();
			} else {
				newSpriteID = upgradeButtonSprite.GetSpriteIdByName("shopUpgrade");
				upgradeButtonSprite.scale = new Vector3(0.9f, 0.9f, 0.9f);
				// If either the LevelLocked or the AtMaxLevel bit is set, the button is greyed;
				// other results keep it normal.
				if( (RingShopModel.instance.CheckCanUpgrade(false) & (RingShopModel.CanUpgradeResult.LevelLocked | RingShopModel.CanUpgradeResult.AtMaxLevel)) != 0) {
					GreyOutUpgradeButton();
				} else {
					RestoreUpgradeButton();
				}
			}
			// An id of 0 is treated as not found, and the current sprite is left unchanged.
			if (newSpriteID != 0) { upgradeButtonSprite.spriteId = newSpriteID; }
		}
		base.GrowButtons(growButtons);
	}
	
	protected override void OpenBuildingPanel() {
		if(RingShopPanel.instance != null) {
			RingShopPanel.instance.Show();
			RingShopPanel.instance.LoadPanel();
		}
	}
	
	protected override void UpgradeButtonHandler(tk2dButton sender) {
		base.UpgradeButtonHandler(sender);
		// Busy speeds up the job, a level below maxLevel opens the upgrade panel, and otherwise an
		// alert names the building in place of "[XXX]".
		if(RingShopModel.instance.Busy) {
			RingShopModel.instance.SpeedUp();
		} else if(RingShopModel.instance.Level != RingShopModel.instance.maxLevel) {
			PanelModel.instance.CreateBuildingUpgradePanel(buildingID);
		} else {
			string title = LocalizationModel.instance.GetItemName(buildingID);
			string descrip = LocalizationModel.instance.GetLocalizedString("AT_MAX_LEVEL");
			descrip = descrip.ReplaceStringInString("[XXX]", LocalizationModel.instance.GetItemName(buildingID));
			AlertPanelScript alertPanel = PanelModel.instance.CreateAlertPanel(null, null, title, descrip);
			alertPanel.SetYesButtonText(LocalizationModel.instance.GetLocalizedString("CLOSE"));
		}
	}
	
	private void BuildingUpdateHandler(bool iUpgrading) {
		// iUpgrading picks the building image; the title is rebuilt because it includes the level.
		SetBuildingImage(iUpgrading);
		UpdateLanguage();
		if(upgradeable && buildingLevelText != null) {
			buildingLevelText.Text = BuildingLevel.ToString();
		}
	}

	private void CheckAndShowRingReadyBubble() {
		// The bubble shows the ring's sprites only while the model holds a finished ring.
		Ring ring = RingShopModel.instance.gemShopRing;
		if (ring != null) {
			bubble.SetRingBubbleWithSprites(BubbleType.RingReady, true, ring);
		} else {
			bubble.SetBubble(BubbleType.RingReady, false);
		}
	}
	
	private void CheckAndShowCanWeldBubble() {
		if(RingShopModel.instance.Busy) {
			bubble.SetBubble(BubbleType.CanWeld, false);
			return;
		}
		var gemColors = (GemColor[])System.Enum.GetValues(typeof(GemColor));
		var hasWeldableGem = false;
		// Searches gem levels from 3 down to 1 and colour indices from last to first, so the
		// highest level with a count of 7 or more wins. For example, if every level-3 count is
		// under 7 and one level-2 gem has 9, the icon becomes "Gem<colour>2Icon".
		for (int level=3; level>0; level--) {
			for(int i=gemColors.Length-1; i>=0; i--) {
				var gem = new Gem(level, (GemColor)i);
				if (RingShopModel.instance.GetGemCount(gem) >= 7) {
					bubble.SetBubbleWithSprite(BubbleType.CanWeld, true, "Gem" + ((GemColor)i).ToString() + level.ToString() + "Icon");
					hasWeldableGem = true;
					canWeldRingColor = (GemColor)i;
					// This leaves only the colour loop; hasWeldableGem stops the level loop.
					break;
				}
			}
			if (hasWeldableGem) {
				break;
			}
		}
		if (!hasWeldableGem) {
			bubble.SetBubble(BubbleType.CanWeld, false);
		}
	}
	
	private void ItemTimerUpdateHandler() {
		LoadTimer();
	}
	private void LoadTimer() {
		if(RingShopModel.instance.weldingRing != null) {
			// weldTimes is indexed by level minus one, so a level-1 ring uses weldTimes[0] as the
			// total duration.
			setTimer(RingShopModel.instance.weldTimes[RingShopModel.instance.weldingRing.level-1], RingShopModel.instance.BusyEndTime, RingShopModel.instance.weldingRing);
		}
	}

	/// <summary>
	/// While a ring is welding, this generic timer is ignored so the ring overload keeps control;
	/// otherwise the ring icon box is hidden.
	/// </summary>
	public override void setTimer(float TotalBusyTime, System.DateTime BusyEndTime) {
		if(RingShopModel.instance.weldingRing != null) {
			return;
		}
		base.setTimer(TotalBusyTime, BusyEndTime);
		if(weldingRingIconBox != null) {
			weldingRingIconBox.SetActive(false);
		}
	}
	
	public void setTimer(float TotalBusyTime, System.DateTime BusyEndTime, Ring weldingRing) {
		// Without a ring nothing is set, not even the base timer.
		if (weldingRing == null) {
			return; 
		}
		
		base.setTimer(TotalBusyTime, BusyEndTime);
		
		// setting icons
		if(weldingRingIconTop != null && weldingRingIconBottom != null && weldingRing.level > 0) {
			var spriteID = weldingRingIconTop.GetSpriteIdByName("Ring" + weldingRing.color.ToString()+weldingRing.level.ToString()+"Icon");
			weldingRingIconTop.spriteId = spriteID;
			// The offset for the ring's level is multiplied by the icon's x scale, so a scale of
			// 0.5 halves it.
			weldingRingIconTop.gameObject.transform.localPosition = RingShopPanel.ringGemPositions[weldingRing.level-1] * weldingRingIconTop.scale.x;	// we need to move the ring to center them;
			
			// The bottom sprite depends only on the level, while the top one also depends on the
			// colour.
			spriteID = weldingRingIconBottom.GetSpriteIdByName("RingBottom" + weldingRing.level.ToString()+"Icon");
			weldingRingIconBottom.spriteId = spriteID;
			if(weldingRingIconBox != null) {
				weldingRingIconBox.SetActive(true);
			}
		}
	}
	
	protected override void UpdateLanguage() {
		LocalizationModel loc = LocalizationModel.instance;
		if(buildingTitleText != null && loc != null) {
			loc.SetFont(buildingTitleText, LocalizationModel.GHFont.BayformanceShadow, false);
			// The title is the localized building name plus " Lv." and the model level, sized to
			// fit a width of 5.5.
			GHTool.SizeTextToMaxWidth(buildingTitleText, loc.GetLocalizedString("BUILDING_TITLE_" + buildingID.ToString())+" Lv."+RingShopModel.instance.Level, 5.5f );
		}
		if(ringButtonIsNewIcon != null) {
			SpriteText spriteText = ringButtonIsNewIcon.GetComponentInChildren<SpriteText>();
			if(spriteText != null) {
				LocalizationModel.instance.SetFont(spriteText, LocalizationModel.GHFont.BayformanceShadow, false);
				spriteText.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	}
}
