/*
 * Shows one gem's icon and its count out of 7, recoloring the button by how many are owned, and
 * passes taps to the model's weld only once 7 are held. UpdateGemButton runs on initialization and
 * on each model count-update event, subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class RingShopGemButton : MonoBehaviour {

	public Gem buttonGem{ get; private set;}
	
	public tk2dSprite gemIcon;
	public tk2dSlicedSprite gemButtonBG;
	public SpriteText gemCountText;
	public tk2dButton buttonScript;
	
	public Color noGemColor;
	
	// Use this for initialization
	void Start () {
		if(buttonScript != null) {
			buttonScript.ButtonPressedEvent += RingShopGemButtonHandler;
			if(HUD.instance != null) {
				buttonScript.viewCamera = HUD.instance.hudCamera;
			}
		}
		
		RingShopModel.instance.gemCountUpdateDelegate += UpdateGemButton;
	}
	
	void OnDestroy() {
		RingShopModel.instance.gemCountUpdateDelegate -= UpdateGemButton;
	}
	
	public void InitializeGemButton(Gem inputGem) {
		buttonGem = inputGem;
		UpdateGemButton();
	}
	
	public void UpdateGemButton() {
		int count = RingShopModel.instance.GetGemCount(buttonGem);
		
		// Nothing is updated, the count text included, unless all three display references are
		// set.
		if(gemIcon != null && gemButtonBG != null && gemCountText != null) {
			gemIcon.spriteId = gemIcon.GetSpriteIdByName("Gem" + buttonGem.color + buttonGem.level + "Icon");
			
			// Zero greys the icon; 1 to 6 give a white icon on the noGemColor background; 7 or
			// more make both white. For example, a count of 3 shows a white icon on noGemColor
			// with "3/7".
			if(count == 0) {
				GHTool.SetGreyOutColor(gemIcon);
				gemButtonBG.color = noGemColor;
			}
			else if(count < 7) {
				GHTool.SetWhiteColor(gemIcon);
				gemButtonBG.color = noGemColor;
			}
			else {
				GHTool.SetWhiteColor(gemIcon);
				GHTool.SetWhiteColor(gemButtonBG);
			}
			
			gemCountText.Text = count.ToString() + "/" + 7;
		}
	}
	
	void RingShopGemButtonHandler(tk2dButton sender) {
		// Taps below the weld threshold are ignored silently, with no sound.
		if(RingShopModel.instance.GetGemCount(buttonGem) < 7) {
			return;
		}

		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		RingShopModel.instance.WeldToRing(buttonGem);
	}
}
