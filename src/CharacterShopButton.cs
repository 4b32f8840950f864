using UnityEngine;

/// <summary>
/// One character button of the customization panel: the character's icon, dimmed with a lock
/// until the player owns one of its customizations, and a selection box on the character the
/// player races with. CharacterID.None is an empty slot.
/// </summary>
public class CharacterShopButton : MonoBehaviour {
	
	public tk2dSprite characterIcon;
	public GameObject lockIcon;
	public GameObject selectionBox;
	
	public float lockedAlpha = 0.43f;
	public float lockedBlack = 0.4375f;
	
	public CharacterID buttonCharacterID {get; private set;}
	
	/// <summary>
	/// The delegate is static, so it must be removed in OnDestroy.
	/// </summary>
	void Start() {
		PlayerCustomizationModel.characterCustomizationUpdateDelegate += CharacterCustomizationUpdateHandler;
	}
	
	void OnDestroy() {
		PlayerCustomizationModel.characterCustomizationUpdateDelegate -= CharacterCustomizationUpdateHandler;
	}
	
	public void SetCharacterID(CharacterID iCharacterID) {
		buttonCharacterID = iCharacterID;
		
		if(characterIcon != null) {
			characterIcon.gameObject.SetActive(buttonCharacterID != CharacterID.None);
			characterIcon.spriteId = characterIcon.GetSpriteIdByName("Character" + buttonCharacterID.ToString() + "Icon");
		}
		
		SetUpCharacterButton();
	}
	
	private void CharacterCustomizationUpdateHandler() {
		SetUpCharacterButton();
	}
	
	/// <summary>
	/// Lock and selection follow the model: owned characters are unlocked, the current one is
	/// selected.
	/// </summary>
	private void SetUpCharacterButton() {
		if(buttonCharacterID != CharacterID.None && PlayerCustomizationModel.instance.IsCharacterUnlocked(buttonCharacterID)) {
			SetCharacterUnlocked();
		} else {
			SetCharacterLocked();
		}
		
		if(buttonCharacterID != CharacterID.None && buttonCharacterID == PlayerCustomizationModel.instance.currentCharacter) {
			SelectCharacter();
		} else {
			UnselectCharacter();
		}
	}
	
	private void SetCharacterLocked() {
		if(lockIcon != null) {
			lockIcon.SetActive(buttonCharacterID != CharacterID.None);
		}
		if(characterIcon != null) {
			Color color = characterIcon.color;
			color.a = lockedAlpha;
			color.r = lockedBlack;
			color.g = lockedBlack;
			color.b = lockedBlack;
			characterIcon.color = color;
		}
	}
	
	public void SetCharacterUnlocked() {
		if(lockIcon != null) {
			lockIcon.SetActive(false);
		}
		if(characterIcon != null) {
			characterIcon.color = Color.white;
		}
	}
	
	public void SelectCharacter() {
		if(selectionBox != null) {
			selectionBox.SetActive(true);
		}
	}
	
	public void UnselectCharacter() {
		if(selectionBox != null) {
			selectionBox.SetActive(false);
		}
	}
}
