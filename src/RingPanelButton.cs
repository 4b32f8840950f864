/*
 * Drives one ring slot button: it shows a ring's gem and band sprites, a NEW badge and a glowstone
 * timer, or clears them when made empty. Callers initialize it either with a ring and an openPanel
 * flag or as empty. A press is ignored while empty; otherwise it plays a tap sound and selects the
 * ring in RingShopPanel, first showing and loading that panel when openPanel is set.
 */
using UnityEngine;

public class RingPanelButton : MonoBehaviour
{	
	public tk2dSprite ringIcon;
	public tk2dSprite ringIconBottom;
	public tk2dButton buttonScript;
	public GameObject newNotification;
	public GameObject selectionBox;
	public GameObject glowstoneImage;
	public UpgradeTimer glowstoneTimer;
	
	private System.DateTime endWeldTime;
	
	/// <summary>
	/// Set at initialization; PlayerStatsPanel passes true so a press opens the ring shop.
	/// </summary>
	private bool openPanel = false;
	/// <summary>
	/// Starts true so presses before any initialization are ignored.
	/// </summary>
	private bool emptyButton = true;
	
	public Ring buttonRing {get; private set;}
	
	private void Start()
	{
		if(buttonScript != null)
		{
			buttonScript.ButtonPressedEvent += RingShopButtonHandler;
			
			//somehow sometimes it doesn't get set
			if(HUD.instance != null)
			{
				buttonScript.viewCamera = HUD.instance.hudCamera;
			}
		}
	}	
	//Initialized this button to display a ring's information
	//This function assumes the button has not been initialized before to display this ring, or to be empty
	public void InitializeRingButton(Ring inputRing)
	{
		InitializeRingButton(inputRing, false);
	}
	
	public void InitializeRingButton(Ring inputRing, bool openPanel)
	{
		this.openPanel = openPanel;
		buttonRing = inputRing;
		// The button counts as non-empty from here, even if inputRing is null.
		emptyButton = false;
		
		if(buttonRing != null)
		{
			// Level must be at least 1 because ringGemPositions is indexed by level - 1: level 3
			// uses entry 2, scaled by the icon's x scale. Level 0 leaves the previous sprites.
			if(ringIcon != null && ringIconBottom != null && buttonRing.level > 0)
			{
				int tempSpriteId = ringIcon.GetSpriteIdByName("Ring" + buttonRing.color.ToString() + buttonRing.level.ToString() + "Icon");
				ringIcon.spriteId = tempSpriteId;
				ringIcon.gameObject.transform.localPosition = RingShopPanel.ringGemPositions[buttonRing.level - 1] * ringIcon.scale.x;
				
				tempSpriteId = ringIconBottom.GetSpriteIdByName("RingBottom" + buttonRing.level.ToString() + "Icon");
				ringIconBottom.spriteId = tempSpriteId;
			}

			//Handle "NEW" highlight notification
			if(newNotification != null)
			{
				// The badge marks the ring the shop panel treats as new or the model's gem shop
				// ring; its text is localized only when shown.
				if(buttonRing == RingShopPanel.instance.newRing || buttonRing == RingShopModel.instance.gemShopRing)
				{
					newNotification.SetActive(true);
					UpdateLanguage();
				}
				else
				{
					newNotification.SetActive(false);
				}
			}
            
            GlowStoneUpdate();
		}
	}
	
	//Initializes a RingButton to display nothing, it is empty
	public void InitializeRingButton()
	{
		// Resets sprites to id 0 and hides the badge and timer; the glowstone image itself is left
		// as it was.
		emptyButton = true;
		buttonRing = null;
		
		if(ringIcon != null)
		{
			ringIcon.spriteId = 0;
			ringIconBottom.spriteId = 0;
		}
		if(newNotification != null)
		{	
			newNotification.SetActive(false);
		}
        if (glowstoneTimer != null)
        {
            glowstoneTimer.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Does nothing without a ring, leaving glowstone visuals as they were. Otherwise it shows or
    /// hides the image and timer from GlowstoneActive, starting the timer with 3 * 60 and the
    /// ring's glowstone end time.
    /// </summary>
    public void GlowStoneUpdate()
    {
        if (buttonRing != null)
        {
            if (buttonRing.GlowstoneActive)
            {
                glowstoneImage.SetActive(true);
				
				if(glowstoneTimer != null)
				{
                	glowstoneTimer.gameObject.SetActive(true);
                	glowstoneTimer.StartTimer(3 * 60, buttonRing.glowstoneEndTime);
				}
            }
            else
            {
                glowstoneImage.SetActive(false);
                if (glowstoneTimer != null)
                    glowstoneTimer.gameObject.SetActive(false);
            }
        }
    }


	//Toggles the highlight for the ring shop button
	public void SelectButton(bool isSelected)
	{
		selectionBox.gameObject.SetActive(isSelected);
	}
	
	//Loads the proper ring selected on the ring panel
	void RingShopButtonHandler(tk2dButton sender)
	{
		//Ignore attempts to access empty buttons 
		if(emptyButton == true)
		{
			return;
		}

		SoundController.instance.PlaySound(SoundEnum.TapButton1);
			
		if(openPanel == true)
		{
			if(RingShopPanel.instance != null)
			{
				// SelectRing runs last, after the panel has been shown and loaded.
				RingShopPanel.instance.Show();
				RingShopPanel.instance.LoadPanel();
				RingShopPanel.instance.SelectRing(buttonRing);
			}
		}
		else
		{
			// Without openPanel, the ring is selected only if a ring shop panel already exists.
			if(RingShopPanel.instance != null) RingShopPanel.instance.SelectRing(buttonRing);
		}
	}

	//update language based on values
	private void UpdateLanguage()
	{
		if(newNotification != null)
		{
			// Uses the first SpriteText found under the badge.
			SpriteText textComponet = newNotification.GetComponentInChildren<SpriteText>();
			if(textComponet != null)
			{
				LocalizationModel.instance.SetFont(textComponet,LocalizationModel.GHFont.BayformanceShadow);
				textComponet.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	}
}
