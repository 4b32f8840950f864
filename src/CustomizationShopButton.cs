using UnityEngine;

/// <summary>
/// One customization button of the customization panel: the costume's icon, its diamond price
/// while the player does not own it, and a mark on the costume the player races in.
/// CharacterCustomization.None is an unused slot (the panel moves it out of view).
/// </summary>
public class CustomizationShopButton : MonoBehaviour {
	
	public tk2dSprite customizationIcon;
	public GameObject priceBox;
	public SpriteText priceText;
	public GameObject equippedIcon;
	
	public float lockedAlpha = 0.43f;
	public float lockedBlack = 0.4375f;
	
	public CharacterCustomization buttonCharacterCustomization {get; private set;}
	
	/// <summary>
	/// The delegate is static, so it must be removed in OnDestroy.
	/// </summary>
	void Start() {
		PlayerCustomizationModel.characterCustomizationUpdateDelegate += SetUpCustomizationButton;
	}
	
	void OnDestroy() {
		PlayerCustomizationModel.characterCustomizationUpdateDelegate -= SetUpCustomizationButton;
	}
	
	public void SetCharacterCustomization(CharacterCustomization iCharacterCustomization) {
		buttonCharacterCustomization = iCharacterCustomization;
		
		if(customizationIcon != null) {
			// Sprites are named "<CharacterCustomization>Icon", as in the player stats panel.
			customizationIcon.spriteId = customizationIcon.GetSpriteIdByName(buttonCharacterCustomization.ToString() + "Icon");
		}
		
		SetUpCustomizationButton();
	}
	
	/// <summary>
	/// Owned: full colour, no price, marked when equipped. Not owned: dimmed with its price.
	/// </summary>
	private void SetUpCustomizationButton() {
		PlayerCustomizationModel model = PlayerCustomizationModel.instance;
		bool isNone = buttonCharacterCustomization == CharacterCustomization.None;
		bool unlocked = !isNone && model.IsCustomizationUnlocked(buttonCharacterCustomization);
		
		if(customizationIcon != null) {
			if(unlocked) {
				customizationIcon.color = Color.white;
			} else {
				Color color = customizationIcon.color;
				color.a = lockedAlpha;
				color.r = lockedBlack;
				color.g = lockedBlack;
				color.b = lockedBlack;
				customizationIcon.color = color;
			}
		}
		
		if(priceBox != null) {
			priceBox.SetActive(!isNone && !unlocked);
		}
		if(priceText != null && !isNone && !unlocked) {
			LocalizationModel.instance.SetFont(priceText, LocalizationModel.GHFont.BayformanceShadow, true);
			priceText.Text = model.GetCustomizationCost(buttonCharacterCustomization).Diamonds.ToString();
		}
		
		if(equippedIcon != null) {
			equippedIcon.SetActive(unlocked && buttonCharacterCustomization == model.currentCharacterCustomization);
		}
	}
}
