/*
 * Runs the screen where a new player picks a starting character. Start wires four character
 * buttons and a yes/no confirmation pair to handlers, hides the confirmation sub-panel and the
 * test-mode login button, raises a static showing flag and applies localized fonts and text. A
 * character button stores its CharacterID and opens the confirmation sub-panel with that
 * character's icon and prompt. Yes removes the panel, requests a temporary account for the stored
 * ID and assigns the character. No hides the sub-panel so another pick can be made, and OnDestroy
 * lowers the flag.
 */
using UnityEngine;

public class StartingCharacterPanel : AlertPanelScript {
	public tk2dButton characterButton1;
	public tk2dButton characterButton2;
	public tk2dButton characterButton3;
	public tk2dButton characterButton4;
	public SpriteText characterText1;
	public SpriteText characterText2;
	public SpriteText characterText3;
	public SpriteText characterText4;
	
	public SpriteText titleConfirmation;
	public SpriteText yesButtonTextConfirmation;
	public SpriteText noButtonTextConfirmation;
	public GameObject selectedCharacterPanel;
	public tk2dSprite selectedCharacterSprite;
	public SpriteText selectedCharacterName;
	public tk2dButton confirmationYesButton;
	public tk2dButton confirmationNoButton;
	public tk2dButton testModeLoginButton;

	/// <summary>
	/// Static so other code can check it without a reference; it is true from Start until
	/// OnDestroy.
	/// </summary>
	public static bool isStartingCharacterPanelShowing = false;

#region Mono
	protected override void Start() {
		//Parent Start
		base.Start();
		
		// Hidden until SelectCharacter shows it; ConfirmNoHandler hides it again.
		selectedCharacterPanel.gameObject.SetActive(false);

		//This panel cannot close with the Big X.
		bigCloseButtonNeedToDestroyPanel = false;

		// Each button gets the HUD camera as its view camera, so touches are hit-tested through
		// the HUD view rather than any other camera.
		characterButton1.viewCamera = HUD.instance.hudCamera;
		characterButton1.ButtonPressedEvent += character1ButtonHandler;
		
		characterButton2.viewCamera = HUD.instance.hudCamera;
		characterButton2.ButtonPressedEvent += character2ButtonHandler;
		
		characterButton3.viewCamera = HUD.instance.hudCamera;
		characterButton3.ButtonPressedEvent += character3ButtonHandler;
		
		characterButton4.viewCamera = HUD.instance.hudCamera;
		characterButton4.ButtonPressedEvent += character4ButtonHandler;
		
		confirmationYesButton.viewCamera = HUD.instance.hudCamera;
		confirmationYesButton.ButtonPressedEvent += ConfirmYesHandler;
		
		confirmationNoButton.viewCamera = HUD.instance.hudCamera;
		confirmationNoButton.ButtonPressedEvent += ConfirmNoHandler;

		// Test Mode Login Button
		testModeLoginButton.gameObject.SetActive(false);
		
		isStartingCharacterPanelShowing = true;
		
		UpdateLanguage();
	}

	/// <summary>
	/// Toggles the four character buttons and both confirmation buttons together; the test-mode
	/// login button is not affected.
	/// </summary>
	public void SetPanelButtonsActive(bool iActive) {
		characterButton1.gameObject.SetActive(iActive);
		characterButton2.gameObject.SetActive(iActive);
		characterButton3.gameObject.SetActive(iActive);
		characterButton4.gameObject.SetActive(iActive);
		confirmationYesButton.gameObject.SetActive(iActive);
		confirmationNoButton.gameObject.SetActive(iActive);
	}
	
	/// <summary>
	/// An empty override, so the base class's per-frame behaviour does not run for this panel.
	/// </summary>
	protected override void Update() {
		//Intentionally does not call the parent Update.
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		isStartingCharacterPanelShowing = false;
	}
#endregion
	
#region Handlers
	/// <summary>
	/// Opens the user login panel and then removes this panel through the base class's
	/// parameterless Destroy.
	/// </summary>
	protected void testModeLoginButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		UserLoginPanelScript panel = PanelModel.instance.CreateUserLoginPanel();
		
		Destroy();
	}
	
	/// <summary>
	/// Each handler maps a fixed slot to a character: 1 Cliff, 2 Princess, 3 Brute, 4 Spenny. This
	/// order must match the labels set in UpdateLanguage.
	/// </summary>
	protected void character1ButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		SelectCharacter(CharacterID.Cliff);
	}
	protected void character2ButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		SelectCharacter(CharacterID.Princess);
	}
	protected void character3ButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		SelectCharacter(CharacterID.Brute);
	}
	protected void character4ButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		SelectCharacter(CharacterID.Spenny);
	}
	/// <summary>
	/// Unity defers Destroy until the end of the frame, so the calls below still run and can read
	/// selectedCharacerID.
	/// </summary>
	protected void ConfirmYesHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Destroy (gameObject);
		AccountController.instance.CreateTempAccount(new AccountController.AccountCallback(AccountController.Helpers.CreateTempAccountHandler), selectedCharacerID);
		
		PlayerCustomizationModel.instance.AssignCharacterFromStartPanel(selectedCharacerID);
	}
	/// <summary>
	/// Only hides the sub-panel; selectedCharacerID keeps the last pick until the next selection
	/// overwrites it.
	/// </summary>
	protected void ConfirmNoHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		selectedCharacterPanel.gameObject.SetActive(false);
	}
#endregion
	
#region Private Methods
	/// <summary>
	/// The most recent pick, written by SelectCharacter and read by ConfirmYesHandler.
	/// </summary>
	private CharacterID selectedCharacerID;
	private void SelectCharacter(CharacterID iCharacterID) {
		selectedCharacerID = iCharacterID;
		
		selectedCharacterPanel.gameObject.SetActive(true);
		// The sprite name comes from the enum name, e.g. Cliff gives "CliffCostume1Icon".
		selectedCharacterSprite.SetSprite(iCharacterID + "Costume1Icon");
		
		// For Princess the key is "CHARACTER_NAME_Princess"; its text then replaces the "[XXX]"
		// placeholder in the confirmation prompt.
		string characterName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_" + iCharacterID);
		string confirmText = LocalizationModel.instance.GetLocalizedString("SELECT_START_CHARACTER_CONFIRM");
		confirmText = GHTool.ReplaceStringInString(confirmText, "[XXX]", characterName);
		selectedCharacterName.Text = confirmText;
	}
#endregion		
	
#region Localization
	/// <summary>
	/// Fonts are set before text on every label. title, description, yesButtonText and noButtonText
	/// come from the base panel. Both title fields show the same string.
	/// </summary>
	protected override void UpdateLanguage() {
		LocalizationModel loc = LocalizationModel.instance;
		
		loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(titleConfirmation, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(description, LocalizationModel.GHFont.ConsolasGrey, false);
		loc.SetFont(yesButtonText, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(noButtonText, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(yesButtonTextConfirmation, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(noButtonTextConfirmation, LocalizationModel.GHFont.BayformanceShadow, false);
		loc.SetFont(selectedCharacterName, LocalizationModel.GHFont.ConsolasGrey, false);
		loc.SetFont(characterText1, LocalizationModel.GHFont.BayformanceBlue, false);
		loc.SetFont(characterText2, LocalizationModel.GHFont.BayformanceBlue, false);
		loc.SetFont(characterText3, LocalizationModel.GHFont.BayformanceBlue, false);
		loc.SetFont(characterText4, LocalizationModel.GHFont.BayformanceBlue, false);
		
		title.Text = loc.GetLocalizedString("NEW_ADVENTURE");
		titleConfirmation.Text = loc.GetLocalizedString("NEW_ADVENTURE");
		description.Text = loc.GetLocalizedString("SELECT_START_CHARACTER");
		yesButtonText.Text = loc.GetLocalizedString("YES");
		noButtonText.Text = loc.GetLocalizedString("NO");
		yesButtonTextConfirmation.Text = loc.GetLocalizedString("YES");
		noButtonTextConfirmation.Text = loc.GetLocalizedString("NO");
		characterText1.Text = loc.GetLocalizedString("CHARACTER_NAME_" + CharacterID.Cliff);
		characterText2.Text = loc.GetLocalizedString("CHARACTER_NAME_" + CharacterID.Princess);
		characterText3.Text = loc.GetLocalizedString("CHARACTER_NAME_" + CharacterID.Brute);
		characterText4.Text = loc.GetLocalizedString("CHARACTER_NAME_" + CharacterID.Spenny);
	}
#endregion
}
