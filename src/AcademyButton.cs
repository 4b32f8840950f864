using UnityEngine;

/// <summary>
/// One stat button of the academy panel: the stat's icon, name and trained level. The panel sets
/// the stat right after creating the button and reads it back when the button is tapped.
/// </summary>
public class AcademyButton : MonoBehaviour {
	
	public tk2dSprite academyIcon;
	public SpriteText academyName;
	public SpriteText levelText;
	
	public AcademyType buttonAcademyType {get; private set;}
	
	/// <summary>
	/// Subscriptions must be undone in OnDestroy so the static delegates do not call into a
	/// destroyed button.
	/// </summary>
	void Start() {
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		AcademyModel.academyTypeUpdateDelegate += AcademyTypeUpdateHandler;
	}
	
	void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		AcademyModel.academyTypeUpdateDelegate -= AcademyTypeUpdateHandler;
	}
	
	public void SetAcademyType(AcademyType iAcademyType) {
		buttonAcademyType = iAcademyType;
		
		if(academyIcon != null) {
			// Icon sprites are named "Academy<Type>Icon", as in the stat boxes and panels.
			academyIcon.spriteId = academyIcon.GetSpriteIdByName("Academy" + buttonAcademyType.ToString() + "Icon");
		}
		
		UpdateLanguage();
	}
	
	private void AcademyTypeUpdateHandler(AcademyType updatedAcademyType) {
		if(updatedAcademyType == buttonAcademyType) {
			UpdateLanguage();
		}
	}
	
	private void UpdateLanguage() {
		LocalizationModel lm = LocalizationModel.instance;
		
		if(academyName != null) {
			lm.SetFont(academyName, LocalizationModel.GHFont.ConsolasGrey, false);
			academyName.Text = lm.GetItemName(buttonAcademyType);
		}
		
		AcademyInfo academyInfo = AcademyModel.instance.GetAcademyInfo(buttonAcademyType);
		if(levelText != null && academyInfo != null) {
			lm.SetFont(levelText, LocalizationModel.GHFont.ConsolasGrey, false);
			levelText.Text = lm.GetLocalizedString("LEVEL") + " " + academyInfo.Level.ToString();
		}
	}
}
