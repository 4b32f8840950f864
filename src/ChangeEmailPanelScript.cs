/*
 * Collects an email address, either to change the player's stored email or as one step of account
 * creation. Start wires the extra Skip and Back buttons and calls UpdatePanel, which turns the key
 * strings in the panel fields into label text. SetAccountCreationMode swaps those keys and toggles
 * widgets. On Confirm, a valid address goes into the static tempEmail, and the panel then either
 * opens the username step or asks the server to update the email, with a callback for success and
 * one for failure.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

public class ChangeEmailPanelScript : AlertPanelScript 
{
	//references
	public tk2dUITextInput newEmailText;
	public SpriteText newEmailLabel;
	public SpriteText oldEmailLabel;
	public SpriteText oldEmailText;
	
	public tk2dButton skipButton;
	public SpriteText skipButtonText;
	
	public tk2dButton backButton;
	public SpriteText backButtonText;
	
	/// <summary>
	/// Set only by SetAccountCreationMode. It keeps the old-email row hidden and makes Confirm
	/// store the address and move on instead of calling the server.
	/// </summary>
	private bool isAccountCreationPanel = false;

	//default strings
	private string panelTitle = "CHANGE_EMAIL";
	/// <summary>
	/// These are localization keys, not display text. UpdatePanel resolves each one, and
	/// SetAccountCreationMode overwrites some of them.
	/// </summary>
	private string panelDescription = "CHOOSE_EMAIL";
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";
	private string panelSkipButtonText = "SKIP";
	private string panelBackButtonText = "BACK";
	private string panelNewEmailLabel = "NEW_EMAIL";
	private string panelOldEmailLabel = "OLD_EMAIL";
	
	/// <summary>
	/// Static, so the address outlives this panel after HideAndDestroyPanel. It is cleared once the
	/// server accepts it or when Skip is pressed.
	/// </summary>
	public static string tempEmail = string.Empty;
	
	protected override void Start()
	{
		base.Start();
			
		UpdatePanel();
				
		skipButton.ButtonPressedEvent += SkipButtonHandler;
		backButton.ButtonPressedEvent += BackButtonHandler;
	}
	
	/// <summary>
	/// Only changes keys and visibility. The new wording appears when UpdatePanel next runs, which
	/// Start does, so call this before Start or call UpdatePanel afterwards.
	/// </summary>
	public void SetAccountCreationMode()
	{
		LocalizationModel.instance.GetLocalizedString("below needs translations");
		panelTitle = "ACCOUNT_CREATION";
		panelDescription = "CHOOSE_EMAIL";
		panelNewEmailLabel = "EMAIL";
		panelYesButtonText = "NEXT";
		
		smallCloseButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(true);
		skipButton.gameObject.SetActive(true);
		oldEmailText.gameObject.SetActive(false);
		oldEmailLabel.gameObject.SetActive(false);
						
		isAccountCreationPanel = true;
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
				
		localizationModel.SetFontEmailChangeLabel(oldEmailLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		oldEmailLabel.Text = localizationModel.GetLocalizedString(panelOldEmailLabel);
		
		localizationModel.SetFontEmailChangeLabel(newEmailLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		newEmailLabel.Text = localizationModel.GetLocalizedString(panelNewEmailLabel);


		localizationModel.SetFont(oldEmailText, LocalizationModel.GHFont.ConsolasGrey, false);
		// There is no previous address to show when the stored email is null or an account is
		// being created.
		if(PlayerModel.instance.email == null || isAccountCreationPanel)
		{
			oldEmailText.Text = string.Empty;
			oldEmailText.gameObject.SetActive(false);
			oldEmailLabel.gameObject.SetActive(false);
		}
		else
		{
			oldEmailText.Text = PlayerModel.instance.email;
			oldEmailText.gameObject.SetActive(true);
			oldEmailLabel.gameObject.SetActive(true);
		}
	}

	protected override void YesButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		if(IsValidEmail(newEmailText.Text))
		{
			tempEmail = newEmailText.Text;
			
			// In account creation nothing is sent yet. The address stays in tempEmail and the
			// username step opens.
			if(isAccountCreationPanel)
			{
				HideAndDestroyPanel();
				PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Username);
			}
			else
			{
				ServerController.instance.UpdateUserEmail(
					0f, 
					tempEmail, 
					new ServerController.ConnectionSuccessfulDelegate(ChangeEmailSuccessHandler), 
					new ServerController.ConnectionFailedDelegate(ChangeEmailFailedHandler));
			}
		}
		else
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "INVALID_EMAIL");
		}
	}
	
	protected bool IsValidEmail(string iEmail)
	{
		return Regex.IsMatch(iEmail, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
	}
	
	protected void ChangeEmailSuccessHandler(Dictionary<string, object> iResult, object iSenderID)
	{			
		HideAndDestroyPanel();
		
		// The stored email changes only after the server confirms, using the address captured when
		// Confirm was pressed.
		PlayerModel.instance.SetEmail(tempEmail);
		tempEmail = string.Empty;
		
		PanelModel.instance.CreateAlertPanel(null, null, "SUCCESS", "EMAIL_UPDATED");
		
		// Listeners are called only when at least one is subscribed.
		if(AccountController.accountInfoUpdatedDelegate != null)
			AccountController.accountInfoUpdatedDelegate(null);
	}
		
	protected void ChangeEmailFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "UNABLE_TO_CHANGE_EMAIL");
		// Lets the player retry after the error alert.
		yesButton.enabled = true;
	}
	
	protected void SkipButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		HideAndDestroyPanel();
		PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Username);
		// Skip leaves no email behind.
		tempEmail = string.Empty;
	}
	
	protected void BackButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		HideAndDestroyPanel();
		// Back removes this panel and opens the Email step of the account-creation flow.
		PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Email);
	}
	
	protected override void UpdateLanguage()
	{	
		base.UpdateLanguage();
		UpdatePanel();
	}
}
