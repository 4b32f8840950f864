/*
 * Collects and checks a new password in one of three modes: a plain change that needs the current
 * password, an account-creation step, or setting a password while unlinking Facebook. The Set…Mode
 * methods swap localization keys and hide widgets, and UpdatePanel, run from Start and on language
 * change, turns the keys into label text. Confirm validates both entries and disables itself. It
 * then either stores the password in the static tempPassword and opens the Check step, passes it
 * to AccountController to unlink Facebook, or sends it to the server.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangePasswordPanelScript : AlertPanelScript 
{
	//references
	public tk2dUITextInput inputText1;
	public tk2dUITextInput inputText2;
	public tk2dUITextInput currentPassInputText;
	
	public SpriteText inputLabel1;
	public SpriteText inputLabel2;
	public SpriteText currentPassLabel;
	
	public tk2dButton skipButton;
	public SpriteText skipButtonText;
	
	public tk2dButton backButton;
	public SpriteText backButtonText;
	
	/// <summary>
	/// With neither flag set the panel is in plain change mode, where Confirm also demands the
	/// current password and calls the server.
	/// </summary>
	private bool isAccountCreationPanel = false;
	private bool isFacebookUnlinkPanel = false;
	
	//default strings
	private string panelTitle = "CHANGE_PASSWORD";
	private string panelDescription = "CHOOSE_PASSWORD";
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";
	private string panelSkipButtonText = "SKIP";
	private string panelBackButtonText = "BACK";
	private string panelInputLabel1 = "NEW_PASSWORD";
	private string panelInputLabel2 = "RE_ENTER_NEW_PASSWORD";
	private string panelCurrentPassLabel = "CURRENT_PASSWORD";
	
	/// <summary>
	/// Static, so the value survives this panel's destruction. Only account-creation mode fills it.
	/// </summary>
	public static string tempPassword = string.Empty;
	
	protected override void Start()
	{
		base.Start();
		UpdatePanel();
		
		skipButton.ButtonPressedEvent += SkipButtonHandler;
		backButton.ButtonPressedEvent += BackButtonHandler;
	}
	
	/// <summary>
	/// Like the other mode setter, this only takes visible effect when UpdatePanel runs, so call it
	/// before Start or refresh afterwards.
	/// </summary>
	public void SetAccountCreationMode()
	{
		panelTitle = "ACCOUNT_CREATION";
		panelDescription = "ENTER_PASSWORD";
		panelYesButtonText = "NEXT";
		panelInputLabel1 = "PASSWORD";
		panelInputLabel2 = "RE_ENTER_PASSWORD";
		
		smallCloseButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(true);
		currentPassInputText.gameObject.SetActive(false);
		currentPassLabel.gameObject.SetActive(false);
		
		isAccountCreationPanel = true;
	}
	
	/// <summary>
	/// Unlike account creation, this keeps the small close button visible and hides Back.
	/// </summary>
	public void SetFacebookUnlinkMode()
	{
		panelTitle = "CREATE_PASSWORD";
		panelDescription = "FACEBOOK_UNLINK";
		panelYesButtonText = "CONFIRM";
		panelInputLabel1 = "PASSWORD";
		panelInputLabel2 = "RE_ENTER_PASSWORD";
		
		smallCloseButton.gameObject.SetActive(true);
		backButton.gameObject.SetActive(false);
		currentPassInputText.gameObject.SetActive(false);
		currentPassLabel.gameObject.SetActive(false);
		
		isFacebookUnlinkPanel = true;
	}

	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		title.Text = localizationModel.GetLocalizedString(panelTitle);
		
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = localizationModel.GetLocalizedString(panelDescription);

		localizationModel.SetFontConfirmButton(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text = localizationModel.GetLocalizedString(panelYesButtonText);
		
		localizationModel.SetFont(noButtonText, LocalizationModel.GHFont.Consolas, false);
		noButtonText.Text = localizationModel.GetLocalizedString(panelNoButtonText);

		localizationModel.SetFont(skipButtonText, LocalizationModel.GHFont.ConsolasBlue, false);
		skipButtonText.Text = localizationModel.GetLocalizedString(panelSkipButtonText);
		
		localizationModel.SetFontPasswordBack(backButtonText, LocalizationModel.GHFont.ConsolasBlue, false);
		backButtonText.Text = localizationModel.GetLocalizedString(panelBackButtonText);
		
		localizationModel.SetFontPasswordChangeLabel(currentPassLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		currentPassLabel.Text = localizationModel.GetLocalizedString(panelCurrentPassLabel);
		
		localizationModel.SetFontPasswordChangeLabel(inputLabel1, LocalizationModel.GHFont.BayformanceBlue, false);
		inputLabel1.Text = localizationModel.GetLocalizedString(panelInputLabel1);
		
		localizationModel.SetFontPasswordChangeLabel(inputLabel2, LocalizationModel.GHFont.BayformanceBlue, false);
		inputLabel2.Text = localizationModel.GetLocalizedString(panelInputLabel2);
	}
	
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		
		// The current password is required only in plain change mode; the other modes hide its
		// field.
		if(!isAccountCreationPanel && !isFacebookUnlinkPanel && currentPassInputText.Text.Length == 0)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "CURRENT_PASSWORD");
			return;
		}
		
	 	// The checks run in order: empty, then mismatch, then under six characters. So "abc" and
	 	// "abd" report a mismatch, while "abc12" typed twice reports the length rule.
	 	if(inputText1.Text.Length == 0)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "CHOOSE_PASSWORD");
		}
		else if(inputText1.Text != inputText2.Text)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "PASSWORD_DONT_MATCH");
		}
		else if(inputText1.Text.Length < 6)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "PASSWORD_6_CHARACTERS");
		}
		else
		{
			// Disabled before branching; only UpdatePasswordFailedHandler turns it back on.
			yesButton.enabled = false;
						
			if(isAccountCreationPanel)
			{
				// Kept for a later account-creation step; this panel is destroyed right after.
				tempPassword = inputText1.Text;
				HideAndDestroyPanel();
				PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Check);
			}
			else if(isFacebookUnlinkPanel)
			{
				HideAndDestroyPanel();
				// The panel is gone before the unlink call, so FacebookModel's handler deals with
				// the outcome. The new password is passed directly and not stored in tempPassword.
				AccountController.instance.UnlinkFacebook(inputText1.Text, FacebookModel.UnlinkWithFacebookHandler);
			}
			else
			{
				// The current and new passwords are sent together, and the server's reply is
				// routed to the two handlers below.
				ServerController.instance.UpdateUserPassword(
					0f, 
					currentPassInputText.Text, 
					inputText1.Text, 
					new ServerController.ConnectionSuccessfulDelegate(UpdatePasswordSuccessHandler), 
					new ServerController.ConnectionFailedDelegate(UpdatePasswordFailedHandler));
			}
		}
	}
	
	private void UpdatePasswordSuccessHandler(Dictionary<string,object> iResult, object iSenderID)
	{
		HideAndDestroyPanel();
		PanelModel.instance.CreateAlertPanel(null, null, "SUCCESS", "PASSWORD_CHANGED");
	}
	
	private void UpdatePasswordFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		// This alert resolves its strings through LocalizationModel before passing them, while the
		// other alerts here pass the keys.
		PanelModel.instance.CreateAlertPanel(null, null, LocalizationModel.instance.GetLocalizedString("ERROR"), LocalizationModel.instance.GetLocalizedString("INVALID_PASSWORD"));
		yesButton.enabled = true;	
	}
		
	protected void SkipButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
				
		HideAndDestroyPanel();
		// Skip moves straight to the Check step without storing a password.
		PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Check);
	}
	
	protected void BackButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		HideAndDestroyPanel();
		// Back removes this panel and opens the Password step.
		PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Password);
	}
	
	protected override void UpdateLanguage()
	{	
		base.UpdateLanguage();
		UpdatePanel();
	}
}
