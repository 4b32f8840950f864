/*
 * Runs the account login panel: a username and password form with login, create-account and, when
 * available, Facebook buttons. A static flag destroys a second login panel, or one opened while
 * the starting character panel shows; OnDestroy clears the flag. Login checks the fields locally
 * before sending the lower-cased username to the server, and AccountController handles both
 * outcomes. Create starts a new adventure and closes the panel. SetClosable swaps the create
 * button for a close button.
 */
using UnityEngine;
using System;

public class UserLoginPanelScript : AlertPanelScript
{
	public static bool isLoginPanelShowing = false;
	
	/*################################### PRIVATE MEMBER VARIABLES ####################################*/
	private string panelTitle = "ACCOUNT_LOGIN";
	private string panelDescription = string.Empty;
	
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";

	// New stuff
	private string panelUsernameLabel = "USERNAME";
	private string panelPasswordLabel = "PASSWORD";
	
	private string panelLoginButtonText = "LOGIN";
	private string panelCreateButtonText = "CREATE_ACCOUNT";
	
	private string panelFacebookButtonText = "LOGIN_WITH_FACEBOOK";
	
	/*##################################### PUBLIC MEMBER VARIABLES ######################################*/
	public tk2dUITextInput usernameInput;
	public tk2dUITextInput passwordInput;
	
	public SpriteText usernameLabel;
	public SpriteText passwordLabel;
	
	public SpriteText loginButtonText;
	public SpriteText createButtonText;
	public SpriteText facebookButtonText;

	public tk2dButton loginButton;
	public tk2dButton createButton;
	public tk2dButton facebookButton;

	/*##################################### UNITY EVENT METHODS ######################################*/
	protected override void Awake()
	{
		base.Awake();

		
		// A panel created while another login or starting-character panel is up destroys itself
		// straight away.
		if (isLoginPanelShowing || StartingCharacterPanel.isStartingCharacterPanelShowing) Destroy();
		isLoginPanelShowing = true;

		
		// Reset invalid token check so it'll work more than once
		LoadingModel.instance.invalidTokenHandled = true;		
	}

	protected override void Start()
	{
		base.Start();

		// Event handlers
		loginButton.ButtonPressedEvent += LoginButtonHandler;
		createButton.ButtonPressedEvent += CreateButtonHandler;
		facebookButton.ButtonPressedEvent += FacebookButtonHandler;
		
		// Facebook button can only show if initialized properly
		if (FacebookModel.CanDoFacebook())
		{
			facebookButton.gameObject.SetActive(true);
		}
		else
		{
			facebookButton.gameObject.SetActive(false);	
		}
		
		UpdatePanel();
	}

	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		
		// Title
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		title.Text = localizationModel.GetLocalizedString(panelTitle);
		
		// Description
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = localizationModel.GetLocalizedString(panelDescription);

		// Yes button text
		localizationModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text = localizationModel.GetLocalizedString(panelYesButtonText);
		
		// Username label text
		localizationModel.SetFont(usernameLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		usernameLabel.Text = localizationModel.GetLocalizedString(panelUsernameLabel) + ":";
		
		// Password label text
		localizationModel.SetFont(passwordLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		passwordLabel.Text = localizationModel.GetLocalizedString(panelPasswordLabel) + ":";
		
		// Login button text
		localizationModel.SetFont(loginButtonText, LocalizationModel.GHFont.Consolas, false);
		loginButtonText.Text = localizationModel.GetLocalizedString(panelLoginButtonText);
		
		// Create button text
		localizationModel.SetFont(createButtonText, LocalizationModel.GHFont.Consolas, false);
		createButtonText.Text = localizationModel.GetLocalizedString(panelCreateButtonText);
		
		// Facebook button text
		localizationModel.SetFont(facebookButtonText, LocalizationModel.GHFont.Consolas, false);
		// The Facebook label is given a max width of 11.5 instead of being set directly.
		GHTool.SizeTextToMaxWidth(facebookButtonText, localizationModel.GetLocalizedString(panelFacebookButtonText), 11.5f);
	}
	
	protected void LoginButtonHandler(tk2dButton iButton)
	{
		// Audio
		SoundController.instance.PlaySound(SoundEnum.TapButton1);

		// Check that text is not empty
		string username = usernameInput.Text;
		string password = passwordInput.Text;
		// Checks run in order, so an empty username is reported even when the password is empty
		// too.
		if (username.Length == 0)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "ENTER_USERNAME");
		}
		else if (password.Length == 0)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "ENTER_PASSWORD");
		}
		else if (password.Length < 6)
		{
			AccountController.LoginUserAccountFailedHandler("401", string.Empty, null, null);
		}
		else
		{
			// The username is sent lower-cased, so "Player1" is sent as "player1".
			ServerController.instance.LoginUserAccount(0f, username.ToLower(), password, AccountController.LoginUserAccountSuccessfulHandler, AccountController.LoginUserAccountFailedHandler);
		}
	}

	protected void FacebookButtonHandler(tk2dButton iButton)
	{
		// Audio
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		AccountController.instance.LoginWithFacebook(FacebookModel.LoginWithFacebookHandler);
	}
	
	protected void CreateButtonHandler(tk2dButton iButton)
	{
		// Audio
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		// Button makes us a new account
		if (!LoadingModel.IsNewGame())
		{
			PlayerModel.instance.forceAccountCreation = true;	
		}
		
		LoadingModel.instance.StartNewAdventure();
		Destroy();
	}
	
	// Other Event Handlers
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the static flag so a later login panel can open.
		isLoginPanelShowing = false;
	}
	
	public void SetClosable()
	{
		// Used when the panel may be dismissed: the small close button appears and account
		// creation is removed.
		smallCloseButton.gameObject.SetActive(true);
		createButton.gameObject.SetActive(false);
	}

}
