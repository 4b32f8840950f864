/*
 * An account-choice alert panel that offers logging in to an existing account or creating a new
 * one. Start wires both buttons and fills every label through UpdatePanel. UpdateLanguage reruns
 * UpdatePanel after the base refresh, so a language switch re-applies fonts and localized text.
 * Each button handler plays a tap sound, calls Destroy, and opens the matching follow-up panel.
 */
using UnityEngine;

public class TempAccountPanelScript : AlertPanelScript {

	public SpriteText loginDescription;
	public SpriteText loginButtonText;
	public SpriteText createDecription;
	public SpriteText createButtonText;

	public tk2dButton loginButton;
	public tk2dButton createButton;

	/// <summary>
	/// These strings are localization keys, not display text; UpdatePanel looks each one up through
	/// LocalizationModel.
	/// </summary>
	private string panelTitle = "PLAYER_ACCOUNT";
	private string panelDescription = string.Empty;
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";

	private string panelLoginDescription = "LOGIN_WITH_EXISTING_ACC";
	private string panelLoginButtonText = "LOGIN";

	private string panelCreateDescription = "CREATE_ACCOUNT_PROTECT";
	private string panelCreateButtonText = "CREATE_ACCOUNT";

	protected override void Start ()
	{
		base.Start();
		// The handlers are subscribed once here, so later UpdatePanel calls from UpdateLanguage
		// only refresh text and never add handlers.
		loginButton.ButtonPressedEvent += LoginButtonHandler;
		createButton.ButtonPressedEvent += CreateButtonHandler;
		UpdatePanel();
	}

	public void UpdatePanel()
	{
		LocalizationModel LM = LocalizationModel.instance;

		//Sets Title
		LM.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		// Only the title is upper-cased after lookup; the other labels keep their localized
		// casing.
		title.Text = LM.GetLocalizedString(panelTitle).ToUpper();

		//Sets Generic Description
		LM.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = LM.GetLocalizedString(panelDescription);

		//Sets Confirm Button
		LM.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text =LM.GetLocalizedString(panelYesButtonText);

		//Login Button
		LM.SetFont(loginButtonText, LocalizationModel.GHFont.Consolas, false);
		loginButtonText.Text = LM.GetLocalizedString(panelLoginButtonText);

		//Login Description
		LM.SetFont(loginDescription, LocalizationModel.GHFont.ConsolasBlue, false);
		loginDescription.Text = LM.GetLocalizedString(panelLoginDescription);

		//Create Account
		LM.SetFont(createButtonText, LocalizationModel.GHFont.Consolas, false);
		createButtonText.Text = LM.GetLocalizedString(panelCreateButtonText);

		//Create Description
		LM.SetFont(createDecription, LocalizationModel.GHFont.ConsolasBlue, false);
		createDecription.Text = LM.GetLocalizedString(panelCreateDescription);

	}

	protected void LoginButtonHandler(tk2dButton iButton) 
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Destroy();
		UserLoginPanelScript panel = PanelModel.instance.CreateUserLoginPanel();
		// Only the login panel gets SetClosable; the account-create panel opened by
		// CreateButtonHandler receives no such call.
		panel.SetClosable();
	}

	protected void CreateButtonHandler(tk2dButton iButton) 
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Destroy();

		PanelModel.instance.CreateAccountCreatePanel(1);
	}

	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}
}
