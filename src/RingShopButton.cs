/*
 * Drives one ring entry in the ring shop. It shows a gem's ring sprites, a level label and a count
 * out of 7, and asks the model to weld when tapped. Count changes from the model and language
 * changes re-run the display code through subscribed delegates. A shared static timer makes the
 * can-weld label pulse while it is active.
 */
using UnityEngine;
using System;

public class RingShopButton : MonoBehaviour {

	public Gem buttonGem{ get; private set;}
	
	public SpriteText levelText;
	public SpriteText countText;
	public SpriteText canWeldText;
	
	public tk2dSprite ringIcon;
	public tk2dSprite ringIconBottom;
	public tk2dSprite gemIcon;
	public tk2dButton buttonScript;
	
	private DateTime endWeldTime;
	
	/// <summary>
	/// Static, so every ring button pulses at the same rate.
	/// </summary>
	public static float sinSpeed = 3f;
	
	public Vector3 scaleDisplacement = new Vector3(0.1f, 0.1f, 0);
	public Vector3 positionDisplacement = new Vector3(0, 0, 0);
	
	private Vector3 scaleAtStart;
	private Vector3 localPosAtStart;
	
	/// <summary>
	/// Static so all buttons pulse in step; lastUpdateTime lets only the first button updated in a
	/// frame advance the timer.
	/// </summary>
	protected static float sinTimer;
	protected static float lastUpdateTime;
	
	// Use this for initialization
	void Start () {
		// These subscriptions are removed in OnDestroy, so a destroyed button no longer gets model
		// or language events.
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		RingShopModel.instance.gemCountUpdateDelegate += GemCountUpdateHandler;
		
		if(buttonScript != null) {
			buttonScript.ButtonPressedEvent += RingShopButtonHandler;
			if(HUD.instance != null) {
				buttonScript.viewCamera = HUD.instance.hudCamera;
			}
		}
		
		// Captured once as the rest state that Update offsets from, so other changes to this
		// label's transform are overwritten while it pulses.
		scaleAtStart = canWeldText.transform.localScale;
		localPosAtStart = canWeldText.transform.localPosition;
		
		UpdateLanguage();
	}
	
	void Update() {
		if(!canWeldText.gameObject.activeSelf) {
			return;
		}
		
		// Without this guard the timer would advance once per active button per frame.
		if(lastUpdateTime != Time.time) {
			sinTimer += sinSpeed * Time.deltaTime;
			lastUpdateTime = Time.time;
		}
		
		// The absolute sine runs from 0 to 1, so the scale moves between its start value and start
		// plus scaleDisplacement; at sinSpeed 3 one pulse takes π/3, about 1.05 seconds.
		canWeldText.transform.localScale = scaleAtStart + Mathf.Abs(Mathf.Sin(sinTimer)) * scaleDisplacement;
		canWeldText.transform.localPosition = localPosAtStart + Mathf.Abs(Mathf.Sin(sinTimer)) * positionDisplacement;
	}
	
	void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		RingShopModel.instance.gemCountUpdateDelegate -= GemCountUpdateHandler;
	}
	
	public void InitializeRingButton(Gem inputGem) {
		buttonGem = inputGem;
		
		if (ringIcon != null && ringIconBottom != null){
			if(buttonGem.level > 0) {
				ringIcon.spriteId = ringIcon.GetSpriteIdByName("Ring" + buttonGem.color + buttonGem.level + "Icon");
				// Positions are indexed from level 1, so a level 1 gem uses entry 0; level 0 gems
				// skip this block and keep their current sprites.
				ringIcon.gameObject.transform.localPosition = RingShopPanel.ringGemPositions[buttonGem.level-1] * ringIcon.scale.x;
				ringIconBottom.spriteId = ringIconBottom.GetSpriteIdByName("RingBottom" + buttonGem.level + "Icon");
			}
		}
		
		if(gemIcon != null) {
			gemIcon.spriteId = gemIcon.GetSpriteIdByName("Gem" + buttonGem.color + buttonGem.level + "Icon");
		}
		
		// 7 is the weld threshold checked below; for example, 5 gems shows "5/7" and hides the
		// can-weld label.
		countText.Text = RingShopModel.instance.GetGemCount(buttonGem) + "/" + 7.ToString();
		
		if(RingShopModel.instance.GetGemCount(buttonGem) >= 7) {
			// Deactivating before activating makes Unity run the label's disable and enable
			// callbacks even if it was already shown.
			canWeldText.gameObject.SetActive(false);
			canWeldText.gameObject.SetActive(true);
		}
		else {
			canWeldText.gameObject.SetActive(false);
		}
	}
	
	void RingShopButtonHandler(tk2dButton sender) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		Debug.Log(buttonGem.ToString());
		
		RingShopModel.instance.WeldToRing(buttonGem);
	}
	
	void GemCountUpdateHandler() {
		// Rebuilds sprites, count and label state for the same gem whenever the model reports a
		// count change.
		InitializeRingButton(buttonGem);
	}
	
	void UpdateLanguage() {
		LocalizationModel lm = LocalizationModel.instance;
		lm.SetFont(levelText, LocalizationModel.GHFont.ConsolasGrey, false);
		lm.SetFontCanWeldText(canWeldText, LocalizationModel.GHFont.ConsolasRed, false);
		
		// The level text is set only here, on Start and on language change, not by
		// InitializeRingButton.
		levelText.Text = lm.GetLocalizedString("LEVEL") + " " + buttonGem.level.ToString ();
		canWeldText.Text = lm.GetLocalizedString("CAN_WELD");
	}
}
