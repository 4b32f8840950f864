/*
 * Runs the Ring Shop panel UI. It lists the player's equipped rings as buttons, shows the ring in
 * the furnace, and displays details for the selected ring. Salvage, glowstone and speed-up presses
 * go to the RingShopModel singleton. Start subscribes to language and model delegates, and
 * OnDestroy removes the same handlers. A ring-list change calls LoadPanel, which rebuilds the ring
 * buttons and furnace and then picks a ring to show through GoToRing. The salvagingRing flag holds
 * back those reloads while the salvage coroutine plays, and the coroutine reloads the panel itself
 * when it finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Control what happens when you click on buttons in the Ring Shop panel
/// Also handles all info and functionality of the Ring Shop panel
/// </summary>
public class RingShopPanel : TownPanel {

	/// <summary>
	/// Shown in place of playerRingBox when the selected ring is the one currently being welded.
	/// </summary>
	public GameObject weldingRingBox;
	public Transform speedUpButtonTransform;
	public GameObject speedUpButtonPrefab;
	public UpgradeTimer weldingTimer;
	public SpriteText weldingText, weldingInfoText;

	/// <summary>
	/// Created once in SetUpSpeedUpButton and stays null if no prefab is assigned; GoToRing updates
	/// its diamond cost each time the welding ring is shown.
	/// </summary>
	private PurchaseButtonScript speedUpButtonScript;
	
	public SpriteText myGemsText;
	
	public SpriteText ringInfoText;
	public GameObject ringInfoBox, playerRingBox;
	
	public tk2dButton salvageButton;
	public SpriteText salvageButtonText;
	public tk2dSprite salvageButtonGem;
	public tk2dSprite salvageRingImage, salvageRingImageBottom;
	/// <summary>
	/// Indexed by selectedRing.level - 1 in GoToRing, so levels 1 to 3 use entries 0 to 2. The
	/// offset is scaled by the ring image's x scale, e.g. level 2 at scale 0.75 gives (-0.09,
	/// 1.035, -0.0075).
	/// </summary>
	public static Vector3[] ringGemPositions = new Vector3[]{new Vector3(-0.09f, 1.16f, -0.01f), new Vector3(-0.12f, 1.38f, -0.01f), new Vector3(-0.12f, 1.3f, -0.01f)};
	
	/// <summary>
	/// Only the first CurrentRingSlot entries receive a button in LoadPanelButtons, but
	/// SelectRingButton activates and scans every non-null slot.
	/// </summary>
	public GameObject[] ringButtonSlots;
	public GameObject ringButtonPrefab;
	public RingPanelFurnace ringFurnace;
	public GameObject ringButtonArrow;
	public float buttonMoveTime = 0.2f;
	
	public SpriteText selectedRingTitle;
	public UIScrollList ringStatScrollList;
	public GameObject ringStatContainerPrefab;
	
	public SpriteText equippedText, slotsFullInfoText;
		
	public GameObject glowstoneBox;
	public UpgradeTimer glowstoneTimer;
	public tk2dButton glowStoneButton;
	public SpriteText glowStoneText;
	
	/// <summary>
	/// Copied into the stat list's overscrollAllowance in Start.
	/// </summary>
	public float scrolllistAllowance = 0.25f;
	
	/// <summary>
	/// The ring whose details are on screen. Hide clears it, so the next GoToRing does not try to
	/// deselect a button from an earlier visit.
	/// </summary>
	private Ring selectedRing;
	private Ring[] ringList;
	/// <summary>
	/// Set when LoadPanel equips the furnace ring, and cleared once the player selects that same
	/// ring through SelectRing.
	/// </summary>
	public Ring newRing;
	
	//modified Gem buttons stuff.
	public Transform[] gemButtonPositions;
	public GameObject gemButtonPrefab;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened panel is the one it refers to.
	/// </summary>
	public static RingShopPanel instance;
	
	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		// Each subscription here is removed in OnDestroy; otherwise the static delegates would
		// keep calling into a destroyed panel.
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		
		RingShopModel.instance.glowStoneCountUpdateDelegate += GlowStoneCountUpdateHandler;
		RingShopModel.instance.playerRingsUpdateDelegate += PlayerRingsUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate += BuildingUpdateHandler;
		
		if (ringStatScrollList != null)
		{
			ringStatScrollList.renderCamera = HUD.instance.camera;
			ringStatScrollList.overscrollAllowance = scrolllistAllowance;
		}
		
		// Applies fonts and text for the current language once at startup; later changes arrive
		// through languageChangedDelegate.
		UpdateLanguage();
	}
	
	void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		
		RingShopModel.instance.glowStoneCountUpdateDelegate -= GlowStoneCountUpdateHandler;
		RingShopModel.instance.playerRingsUpdateDelegate -= PlayerRingsUpdateHandler;
		RingShopModel.instance.buildingUpdateDelegate -= BuildingUpdateHandler;
	}
	
	public override void LoadPanel()
	{
		// Buttons and furnace are rebuilt first, so the GoToRing calls below can find the matching
		// button and move the arrow to it.
		LoadPanelButtons();
		
		// The ring is chosen in priority order: the ring being welded, then the furnace ring when
		// every slot is full, then equipping the furnace ring when a slot is free, then the first
		// owned ring, and otherwise the empty info text.
		if (RingShopModel.instance.weldingRing != null)
		{
			GoToRing(RingShopModel.instance.weldingRing);
		}
		else if ((RingShopModel.instance.gemShopRing != null) && RingShopModel.instance.RingSlotFull)
		{
			GoToRing(RingShopModel.instance.gemShopRing);
		}
		else if (RingShopModel.instance.gemShopRing != null)
		{
			newRing = RingShopModel.instance.gemShopRing;
			// This branch does not call GoToRing itself; newRing records the ring passed to
			// EquipRing so a later selection of it can clear the marker.
			RingShopModel.instance.EquipRing();
		}
		else if ((RingShopModel.instance.GetAllRings() != null) && (RingShopModel.instance.GetAllRings().Length > 0))
		{
			GoToRing(RingShopModel.instance.GetAllRings()[0]);
		}
		else
		{
			GoToRing();
		}
	}
	
	public override void Hide()
	{
		base.Hide();
		// Cleared after the base hide so a stale ring is not deselected or reused when the panel
		// opens again.
		selectedRing = null;
	}
	
	private void BuildingUpdateHandler()
	{
		if (panelLabel != null)
		{
			// Refreshes the localized title with the new shop level.
			panelLabel.Text = LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_RingShop") + " Lv." + RingShopModel.instance.Level;
		}
	}
	
	private void LoadPanelButtons()
	{
		// Cached so each slot index i can be matched with ringList[i].
		ringList = RingShopModel.instance.GetAllRings();
		
		if (ringButtonPrefab != null)
		{
			// Bounded by both the slot array and CurrentRingSlot; slots past CurrentRingSlot keep
			// whatever state they already had.
			for (int i = 0; i < ringButtonSlots.Length && i < RingShopModel.instance.CurrentRingSlot; i++)
			{
				if (ringButtonSlots[i] != null)
				{
					ringButtonSlots[i].gameObject.SetActive(true);
					
					RingPanelButton existingRingButton = ringButtonSlots[i].GetComponentInChildren<RingPanelButton>();
					if (existingRingButton != null)
					{
						// The old button is unparented before Destroy because Unity defers
						// destruction to the end of the frame. Without this,
						// GetComponentInChildren in SelectRingButton during the same frame could
						// still find the old button.
						existingRingButton.transform.parent = null;
						Destroy(existingRingButton.gameObject);
					}
					
					if (i < RingShopModel.instance.CurrentRingSlot)
					{
						GameObject newRingButton = (GameObject)Instantiate(ringButtonPrefab);
						
						newRingButton.transform.position = ringButtonSlots[i].transform.position;
						newRingButton.transform.parent = ringButtonSlots[i].transform;
						
						RingPanelButton newRingButtonScript = newRingButton.GetComponent<RingPanelButton>();
						
						// Slots past the owned rings get an empty button, e.g. with 3 slots and 1
						// ring, slot 0 shows the ring and slots 1 and 2 are empty.
						if (i < ringList.Length)
						{
							newRingButtonScript.InitializeRingButton(ringList[i]);
						}
						else
						{
							newRingButtonScript.InitializeRingButton();
						}
					}
				}
			}
		}
		else
		{
			Debug.LogError("ringButtonPrefab is null!");
		}
		
		if (ringFurnace != null)
		{
			// The furnace ring takes precedence over the welding ring; the second argument is true
			// only in the welding case.
			if (RingShopModel.instance.gemShopRing != null)
			{
				ringFurnace.InitializeRingFurnace(RingShopModel.instance.gemShopRing, false);
			}
			else if (RingShopModel.instance.weldingRing != null)
			{
				ringFurnace.InitializeRingFurnace(RingShopModel.instance.weldingRing, true);
			}
			else
			{
				ringFurnace.InitializeRingFurnaceEmpty();
			}
		}
		
		// On later reloads, once `loaded` is set, the method returns here. This keeps the handler
		// subscriptions, the speed-up button and the gem buttons below from being added a second
		// time.
		if (loaded)
		{
			return;
		}
		
		base.LoadPanel();
		
		if (panelLabel != null)
		{
			panelLabel.Text = "Ring Shop Lv." + RingShopModel.instance.Level;
		}
		
		if (salvageButton != null)
		{
			salvageButton.ButtonPressedEvent += SalvageButtonHandler;
			salvageButton.viewCamera = HUD.instance.hudCamera;
		}
		
		if (glowStoneButton != null)
		{
			glowStoneButton.ButtonPressedEvent += GlowStoneButtonHandler;
			glowStoneButton.viewCamera = HUD.instance.hudCamera;
		}
		
		// The speed-up button and gem buttons are instantiated only on this first pass.
		SetUpSpeedUpButton();
		SetGemCount();
        SetGlowStoneCount();
	}
	
	public void SpeedUpButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// SpeedUp acts on the model's current weld; the panel is refreshed through the model's
		// delegates rather than here.
		RingShopModel.instance.SpeedUp();
	}

	private void SetUpSpeedUpButton()
	{
		if (speedUpButtonPrefab == null)
			return;
		
		GameObject temp = (GameObject)Instantiate(speedUpButtonPrefab);
		
		if (temp != null)
		{
			temp.transform.position = speedUpButtonTransform.position;
			temp.transform.parent = speedUpButtonTransform;
			
			speedUpButtonScript = temp.GetComponent<PurchaseButtonScript>();
			
			if (speedUpButtonScript != null)
			{
				// A placeholder count; GoToRing replaces it with the real cost when a welding ring
				// is shown.
				speedUpButtonScript.SetDiamondSpeedUpCount (9999);
				
				tk2dButton temp2 = speedUpButtonScript.gameObject.GetComponent ("tk2dButton") as tk2dButton;
				if (temp2 != null)
				{
					temp2.ButtonPressedEvent += SpeedUpButtonHandler;
					temp2.viewCamera = HUD.instance.hudCamera;					
				}			
			}
		}
		
	}

	
	private void PlayerRingsUpdateHandler()
	{
		// While the salvage animation runs, the reload is skipped; FadeInOutNewGem calls LoadPanel
		// itself when it ends.
		if (!salvagingRing)
		{
			LoadPanel();
		}
	}
	
	/// <summary>
	/// The no-ring view shows only the info text and hides the glowstone box; selectedRing is left
	/// unchanged.
	/// </summary>
	private void GoToRing()
	{
		ringInfoBox.SetActive(false);
		ringInfoText.gameObject.SetActive(true);
		glowstoneBox.SetActive(false);
	}
	
	public void SelectRing(Ring newSelectedRing)
	{
		// Reference comparison: only selecting the exact ring object that was just equipped clears
		// newRing.
		if (newSelectedRing == newRing)
		{
			newRing = null;
		}
		GoToRing(newSelectedRing);
	}
	
	/// <summary>
	/// Fills the detail area for one ring: the title, the welding timer or the salvage and stat
	/// view, the ring images and the glowstone box. It then highlights the ring's button and moves
	/// the arrow to it. A null ring falls back to the empty view.
	/// </summary>
	private void GoToRing(Ring newSelectedRing)
	{
		if (newSelectedRing == null)
		{
			GoToRing();
			return;
		}
		
		ringInfoBox.SetActive(true);
		ringInfoText.gameObject.SetActive(false);
		
		if (selectedRing != null)
		{
			// The previous button is deselected first so only one button stays highlighted.
			SelectRingButton(selectedRing, false);
		}
		
		selectedRing = newSelectedRing;
		
		LocalizationModel.instance.SetFont(selectedRingTitle, LocalizationModel.GHFont.BayformanceBlue, false);
		selectedRingTitle.Text = "Lv" + selectedRing.level + " " + LocalizationModel.instance.GetLocalizedString("RING_" + selectedRing.color) + " " + LocalizationModel.instance.GetLocalizedString("RING");
		
		if ((selectedRing == RingShopModel.instance.weldingRing) && (RingShopModel.instance.weldingRing != null))
		{
			weldingRingBox.SetActive(true);
			playerRingBox.SetActive(false);
			
			if (speedUpButtonScript != null)
			{
				// The cost is computed from the remaining time until BusyEndTime, so it is
				// recalculated each time the ring is shown.
				speedUpButtonScript.SetDiamondSpeedUpCount(Currency.CalculateSpeedUpCost(RingShopModel.instance.BusyEndTime).Diamonds);
			}
			
			if (weldingTimer != null)
			{
				// The total duration comes from weldTimes at the ring's level - 1, multiplied by
				// 60, e.g. an entry of 5 gives 300; BusyEndTime sets where the timer currently
				// stands.
				weldingTimer.StartTimer(RingShopModel.instance.weldTimes[RingShopModel.instance.weldingRing.level - 1] * 60f, RingShopModel.instance.BusyEndTime);
			}
		}
		else
		{
			playerRingBox.SetActive(true);
			weldingRingBox.SetActive(false);
			
			if (selectedRing == RingShopModel.instance.gemShopRing)
			{
				// The out-of-slots notice appears only for the ring waiting in the furnace.
				slotsFullInfoText.gameObject.SetActive(true);
			}
			else
			{
				slotsFullInfoText.gameObject.SetActive(false);
			}
			
			if (salvageButtonGem != null)
			{
				// Position, alpha and scale are reset because FadeInOutNewGem moves this sprite
				// up, fades it to 0 and scales it to 2. Without the reset, the icon would stay
				// invisible after a salvage.
				salvageButtonGem.transform.localPosition = new Vector3(1.6f, 0.05f, -0.0001f);
				salvageButtonGem.color = new Color(1f, 1f, 1f, 1f);
				salvageButtonGem.transform.localScale = new Vector3(1f, 1f, 1f);
				
				// A level 3 ring salvages into a glowstone. Lower levels show the next gem level,
				// e.g. a level 1 Blue ring looks up "GemBlue2Icon".
				if (selectedRing.level == 3)
				{
					int spriteId = salvageButtonGem.GetSpriteIdByName("GlowStoneIcon");
					salvageButtonGem.spriteId = spriteId;
					salvageButtonGem.scale = new Vector3(0.4f, 0.4f, 1f);
				}
				else
				{
					int spriteId = salvageButtonGem.GetSpriteIdByName("Gem" + selectedRing.color.ToString() + (selectedRing.level + 1) + "Icon");
					salvageButtonGem.spriteId = spriteId;
					salvageButtonGem.scale = new Vector3(0.8f, 0.8f, 1f);
				}
			}
			
			SetUpStatText();
		}
		
		// The level > 0 check also keeps the ringGemPositions index from going negative.
		if ((salvageRingImage != null) && (salvageRingImageBottom != null) && (selectedRing.level > 0))
		{
			if (selectedRing == RingShopModel.instance.gemShopRing)
			{
				salvageRingImage.scale = new Vector3(0.75f, 0.75f, 1f);
				salvageRingImageBottom.scale = new Vector3(0.75f, 0.75f, 1f);
			}
			else
			{
				salvageRingImage.scale = new Vector3(1f, 1f, 1f);
				salvageRingImageBottom.scale = new Vector3(1f, 1f, 1f);
			}
			
            // E.g. a level 2 Red ring uses "RingRed2Icon" for the top sprite and "RingBottom2Icon"
            // for the bottom.
            int spriteIdTop = salvageRingImage.GetSpriteIdByName("Ring" + selectedRing.color.ToString() + selectedRing.level + "Icon");
			salvageRingImage.spriteId = spriteIdTop;
			salvageRingImage.gameObject.transform.localPosition = ringGemPositions[selectedRing.level - 1] * salvageRingImage.scale.x;

            int spriteIdBottom = salvageRingImageBottom.GetSpriteIdByName("RingBottom" + selectedRing.level + "Icon");
			salvageRingImageBottom.spriteId = spriteIdBottom;
		}
		
		SetGlowstoneBox();
		
		SelectRingButton(selectedRing, true);
	}
	
	private void SetUpStatText()
	{
		// destroy all stat entries already in list
		ringStatScrollList.ClearList(true);
		
		// Each stat is inserted at index 0, so the list shows the stats in the reverse of their
		// order in selectedRing.stats.
		foreach(RingStat stat in selectedRing.stats)
		{
			if (selectedRing == null)
			{
				Debug.LogError ("selectedRing is null!");
				break;
			}
			
			AddStatContainer(stat, ringStatScrollList, selectedRing.GlowstoneActive);
		}
	}
	
	private void AddStatContainer(RingStat stat, UIScrollList ringScrollList, bool glowStoneEquipped)
	{					
		int magnitude = stat.magnitude;
		if (glowStoneEquipped)
		{
			// An active glowstone doubles every shown bonus, e.g. magnitude 5 is displayed as
			// "+10%".
			magnitude *= 2;
		}

		string statString = LocalizationModel.instance.GetItemName(stat.ringStatID) + ":";
		string statEffect = "+" + magnitude + "%";
		
		GameObject listItem = Instantiate (ringStatContainerPrefab) as GameObject;
		
		RingStatContainer ringStatContainer = listItem.GetComponent <RingStatContainer>();
		UIListItemContainer listItemContainer = listItem.GetComponent<UIListItemContainer>();
		
		// The item is inserted only when the prefab carries both components.
		if ((listItemContainer != null) && (ringStatContainer != null))
		{
			ringStatContainer.SetText (statString, statEffect);
			ringScrollList.InsertItem (listItemContainer, 0);
		}
	}

	
	// selectedRing is the ring of the button you want to select/deselect
	private void SelectRingButton(Ring selectedRing, bool isSelected)
	{
		// The first slot whose button holds the ring is toggled, and the arrow is sent to that
		// slot's height. The arrow also moves on a deselect call, and the select call that follows
		// in GoToRing moves it again. If no slot matches, the furnace is checked instead.
		for (int i = 0; i < ringButtonSlots.Length; i++)
		{
			if (ringButtonSlots[i] != null)
			{
				ringButtonSlots[i].gameObject.SetActive(true);
				
				RingPanelButton ringButton = ringButtonSlots[i].GetComponentInChildren<RingPanelButton>();

				if ((ringButton != null) && (ringButton.buttonRing == selectedRing))
				{
					ringButton.SelectButton(isSelected);
					
					Vector3 pos = new Vector3(ringButtonArrow.transform.localPosition.x, ringButtonSlots[i].gameObject.transform.localPosition.y, ringButtonArrow.transform.localPosition.z);
					GHTool.MoveTo(ringButtonArrow, pos, buttonMoveTime);
					
					return;
				}
			}
		}
		
		if ((ringFurnace != null) && (ringFurnace.buttonRing != null) && (ringFurnace.buttonRing == selectedRing))
		{
			Vector3 pos = new Vector3(ringButtonArrow.transform.localPosition.x, ringFurnace.gameObject.transform.localPosition.y, ringButtonArrow.transform.localPosition.z);
			GHTool.MoveTo(ringButtonArrow, pos, buttonMoveTime);
			
			return;
		}
	}
	
	/// <summary>
	/// Shows a running timer when a glowstone is active. Otherwise it offers the glowstone button
	/// when stones are available and the ring is neither welding nor in the furnace, and hides the
	/// box in all other cases.
	/// </summary>
	private void SetGlowstoneBox()
	{
		if (selectedRing.GlowstoneActive)
		{
			glowstoneBox.SetActive(true);
			glowstoneTimer.gameObject.SetActive(true);
			// The timer runs with a total of 180 and ends at the ring's glowstoneEndTime.
			glowstoneTimer.StartTimer(180f, selectedRing.glowstoneEndTime);
		}
		else if ((RingShopModel.instance.GetGlowStoneCount() > 0) && (selectedRing != RingShopModel.instance.weldingRing) && (selectedRing != RingShopModel.instance.gemShopRing))
		{
			glowstoneBox.SetActive(true);
			glowstoneTimer.gameObject.SetActive(false);	
		}
		else if (glowstoneBox != null)
		{
			glowstoneBox.SetActive(false);
		}
	}
	
	// Controls fade in/out for newly salvaged Gem
	public float salvageTime = 1f;
	public GameObject ringPanelBlocker;
	public ParticleSystem gemSalvagePS;
	public Color bluePSColor;
	public Color greenPSColor;
	public Color redPSColor;
	public Color purplePSColor;
	
	/// <summary>
	/// Set only for the length of FadeInOutNewGem and checked by PlayerRingsUpdateHandler.
	/// </summary>
	private bool salvagingRing = false;

	/// <summary>
	/// Must be run as a coroutine. It tints the particles by gem colour with alpha forced to 1;
	/// colours outside the four listed keep the previous start colour. It blocks panel input and
	/// sends the salvage icon up 3 units while fading it and scaling it to 2. It then waits
	/// salvageTime, restores input and reloads. A null ring does nothing.
	/// </summary>
	public IEnumerator FadeInOutNewGem(Ring salvagedRing) {
		if (salvagedRing != null)
		{
			salvagingRing = true;
			
			if (gemSalvagePS != null)
			{
				if (salvagedRing.color == GemColor.Blue)
				{
					Color newColor = bluePSColor;
					newColor.a = 1f;
					gemSalvagePS.startColor = newColor;
				}
				else if (salvagedRing.color == GemColor.Red)
				{
					Color newColor = redPSColor;
					newColor.a = 1f;
					gemSalvagePS.startColor = newColor;
				}
				else if (salvagedRing.color == GemColor.Green)
				{
					Color newColor = greenPSColor;
					newColor.a = 1f;
					gemSalvagePS.startColor = newColor;
				}
				else if (salvagedRing.color == GemColor.Purple)
				{
					Color newColor = purplePSColor;
					newColor.a = 1f;
					gemSalvagePS.startColor = newColor;
				}
				
				gemSalvagePS.Play();
			}
			
			ringPanelBlocker.SetActive(true);
			
			Vector3 newposition = salvageButtonGem.transform.localPosition;
			newposition.y += 3f;
			GHTool.MoveTo(salvageButtonGem.gameObject, newposition, salvageTime);
			GHTool.FadeTo(salvageButtonGem.gameObject, 0f, salvageTime);
			GHTool.ScaleTo(salvageButtonGem.gameObject, new Vector3(2f, 2f, 2f), salvageTime);
            
			yield return new WaitForSeconds(salvageTime);
			
			// gemSalvagePS is null-checked before Play and here.
			if (gemSalvagePS != null)
			{
				gemSalvagePS.Stop();
			}
			
			ringPanelBlocker.SetActive(false);
			// The flag is cleared before the reload so later model updates reload the panel
			// normally again.
			salvagingRing = false;
			LoadPanel();
		}
	}
	
	/// <summary>
	/// Opens a confirmation dialog with the ring's level and colour filled in; nothing is salvaged
	/// until Yes is pressed.
	/// </summary>
	private void SalvageButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if (selectedRing != null)
		{		
			string title = LocalizationModel.instance.GetLocalizedString("SALVAGE_RING");
			string message = LocalizationModel.instance.GetLocalizedString("SALVAGE_RING_DESC");
			
			message = GHTool.ReplaceStringInString(message, "[XXX]", selectedRing.level.ToString());
			message = GHTool.ReplaceStringInString(message, "[YYY]", LocalizationModel.GetRingColorString(selectedRing.color));
						
			PanelModel.instance.CreateConfirmationPanel(SalvagePanelYesButtonHandler, null, null, title, message);
		}
	}
	
	public void SalvagePanelYesButtonHandler(PanelScript sender)
	{
		// Salvages whichever ring is selected when Yes is pressed, which may differ from the ring
		// shown when the dialog opened.
		RingShopModel.instance.SalvageRing(selectedRing);
	}
	
	
	private void GlowStoneButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		// The dialog is offered only when the selected ring has no active glowstone.
		if ((selectedRing != null) && !selectedRing.GlowstoneActive)
		{
			string title = LocalizationModel.instance.GetLocalizedString("APPLY_GLOWSTONE");
			string message = LocalizationModel.instance.GetLocalizedString("GLOWSTONE_CONFIRMATION");
			
			// The constant 3 fills the [XXX] placeholder in the message.
			message = GHTool.ReplaceStringInString(message, "[XXX]", 3.ToString());
			
			PanelModel.instance.CreateConfirmationPanel(GlowstonePanelYesButtonHandler, null, null, title, message);
		}
	}
	
	public void GlowstonePanelYesButtonHandler(PanelScript sender)
	{
		RingShopModel.instance.AttachGlowStone(selectedRing);
	}
	
	// Modified stuff from PlayerGemBox.  Now we can have multiple Gem Buttons in here
	private void SetGemCount()
    {
		// Pairs gem type i with gemButtonPositions[i], so the positions array needs at least as
		// many entries as there are gem types.
		Gem[] playerGems = RingShopModel.instance.GetAllGemTypes();
					
		for (int i = 0; i < playerGems.Length; i++)
		{	
			if (gemButtonPositions[i] != null)
			{
				CreateGemButton(gemButtonPositions[i], playerGems[i]);
			}	
		}
    }
	
	private void CreateGemButton(Transform buttonTransform, Gem gemType)
	{
		// The new button is parented under the given transform and initialized with its gem type
		// when the script is found in its children.
		GameObject newButton = (GameObject)Instantiate(gemButtonPrefab);
		
		if (newButton != null)
		{
			newButton.transform.position = buttonTransform.position;
			newButton.transform.parent = buttonTransform;
			
			RingShopGemButton newButtonScript = newButton.GetComponentInChildren<RingShopGemButton>();
			
			if (newButtonScript != null)
			{
				newButtonScript.InitializeGemButton(gemType);
			}
		}
	}
	
	private void SetGlowStoneCount()
	{
		if (glowStoneText != null)
		{
			// Shows the model's current count, and runs again whenever
			// glowStoneCountUpdateDelegate fires.
			glowStoneText.Text = RingShopModel.instance.GetGlowStoneCount().ToString();
		}
	}
	
	private void GlowStoneCountUpdateHandler()
	{
		SetGlowStoneCount();
	}
	
	private void UpdateLanguage() {
		LocalizationModel lm = LocalizationModel.instance;
		// Fonts are set before the text so each label renders in the font for the new language.
		lm.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);
		lm.SetFont(weldingText, LocalizationModel.GHFont.BayformanceBlue, false);
		lm.SetFont(weldingInfoText, LocalizationModel.GHFont.ConsolasGrey, false);
		lm.SetFont(myGemsText, LocalizationModel.GHFont.BayformanceBlue, false);
		lm.SetFontRingSalvageButtons(salvageButtonText, LocalizationModel.GHFont.BayformanceShadow, false);
		lm.SetFont(ringInfoText, LocalizationModel.GHFont.ConsolasGrey, false);
		lm.SetFontRingShopEquip(equippedText, LocalizationModel.GHFont.BayformanceGrey, false);
		lm.SetFontRingShopSlotsFull(slotsFullInfoText, LocalizationModel.GHFont.ConsolasRed, false);
		
		// Update all text here
		panelLabel.Text = lm.GetLocalizedString("BUILDING_TITLE_RingShop") + " Lv." + RingShopModel.instance.Level;
		weldingText.Text = lm.GetLocalizedString("WELDING").ToUpper() + "...";
		weldingInfoText.Text = lm.GetLocalizedString("WELDING_IN_PROGRESS");
		myGemsText.Text = lm.GetLocalizedString("MY_GEMS");
		salvageButtonText.Text = lm.GetLocalizedString("SALVAGE_FOR");
		
		string ringInfoString = lm.GetLocalizedString("WELD_GEMS");
		// The constant 7 fills the [XXX] placeholder in the weld instructions.
		ringInfoString = GHTool.ReplaceStringInString(ringInfoString, "[XXX]", 7.ToString());

		ringInfoText.Text = ringInfoString;
		equippedText.Text = lm.GetLocalizedString("EQUIPPED_RINGS") + ":";
		slotsFullInfoText.Text = lm.GetLocalizedString("OUT_OF_SLOTS");
	}
}
