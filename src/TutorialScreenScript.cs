using UnityEngine;

/// <summary>
/// A tutorial step on screen: its text and a continue button; continuing closes it and reports to
/// tutorialDoneDelegate. A step shown over a button is a child of that button, which removes it
/// when pressed.
/// </summary>
public class TutorialScreenScript : MonoBehaviour
{
	public delegate void TutorialDoneDelegate(TutorialScreenScript iTutorialScreen);
	
	public SpriteText tutorialText;
	public tk2dButton continueButton;
	public SpriteText continueButtonText;
	
	public TutorialID tutorialID;
	public TutorialDoneDelegate tutorialDoneDelegate;
	
	void Start()
	{
		if(HUD.instance != null)
		{
			continueButton.viewCamera = HUD.instance.hudCamera;
		}
		continueButton.ButtonPressedEvent += ContinueButtonHandler;
	}
	
	void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
	}
	
	/// <summary>
	/// Shows the text of iTutorialID ("TUTORIAL_" and its number, e.g. TUTORIAL_4).
	/// </summary>
	public void InitializeTutorial(TutorialID iTutorialID)
	{
		tutorialID = iTutorialID;
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		UpdateLanguage();
	}
	
	private void UpdateLanguage()
	{
		LocalizationModel loc = LocalizationModel.instance;
		loc.SetFont(tutorialText, LocalizationModel.GHFont.ConsolasBlue);
		tutorialText.Text = loc.GetLocalizedString("TUTORIAL_" + (int)tutorialID);
		loc.SetFont(continueButtonText, LocalizationModel.GHFont.Consolas);
		continueButtonText.Text = loc.GetLocalizedString("CONTINUE");
	}
	
	private void ContinueButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Destroy(gameObject);
		if(tutorialDoneDelegate != null)
		{
			tutorialDoneDelegate(this);
		}
	}
}
