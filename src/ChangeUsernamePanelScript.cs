/*
 * Lets the player choose a username, either to rename an existing account or as a step of account
 * creation. Renaming costs diamonds once usernameChangeCount is above zero. Confirm trims and
 * checks the name locally, stores it in the static tempUsername and asks the server whether the
 * name is taken. The success callback then either opens the password step or, after any diamond
 * payment, asks the server to rename. The last callbacks update PlayerModel or show an error and
 * re-enable Confirm.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

public class ChangeUsernamePanelScript : AlertPanelScript 
{
	//references
	public tk2dUITextInput newLoginInput;
	public SpriteText newLoginLabel;
	public SpriteText currentLoginLabel;
	public SpriteText currentLoginText;

	private bool isAccountCreationPanel = false;
	
	/// <summary>
	/// Shows the rename price, and only when this is not the player's first change.
	/// </summary>
	public GameObject diamondCostGO;
	public SpriteText diamondCostText;
	
	//default strings
	private string panelTitle = "CHANGE_USERNAME";
	private string panelDescription = "CHOOSE_USERNAME";
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";
	private string panelSkipButtonText = "SKIP";
	private string panelBackButtonText = "BACK";
	private string panelCurrentLabel = "CURRENT_USERNAME";
	private string panelInputLabel = "NEW_USERNAME";
	
	public static string tempUsername = string.Empty;
	
	protected override void Start()
	{
		base.Start();
		UpdatePanel();
		// The first change is free, so the cost display is hidden. Later changes show
		// ServerVarsModel.diamondCostChangeName.
		if(PlayerModel.instance.usernameChangeCount > 0)
		{
			diamondCostText.Text = ServerVarsModel.diamondCostChangeName.ToString();
		}
		else
		{
			diamondCostGO.SetActive(false);	
		}
	}
	
	public void SetAccountCreationMode()
	{
		panelTitle = "ACCOUNT_CREATION";
		panelDescription = "ENTER_USERNAME";
		panelYesButtonText = "NEXT";
		panelInputLabel = "USERNAME";

		smallCloseButton.gameObject.SetActive(false);
		currentLoginLabel.gameObject.SetActive(false);
		currentLoginText.gameObject.SetActive(false);
		// Shifts the label and input up one unit in their own space, into the area left by the
		// hidden current-name row.
		newLoginLabel.transform.Translate(Vector3.up * 1);
		newLoginInput.transform.Translate(Vector3.up * 1);
		
		isAccountCreationPanel = true;
	}

	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		title.Text = localizationModel.GetLocalizedString(panelTitle);
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = localizationModel.GetLocalizedString(panelDescription);

        localizationModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas, false);
        GHTool.SizeTextToMaxWidth(yesButtonText, localizationModel.GetLocalizedString(panelYesButtonText), 5f);

		localizationModel.SetFontChangeUsernameLabel(newLoginLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		newLoginLabel.Text = localizationModel.GetLocalizedString(panelInputLabel);
		
		localizationModel.SetFontChangeUsernameLabel(currentLoginLabel, LocalizationModel.GHFont.BayformanceBlue, false);
		currentLoginLabel.Text = localizationModel.GetLocalizedString(panelCurrentLabel);

		localizationModel.SetFont(currentLoginText, LocalizationModel.GHFont.ConsolasGrey, false);
		currentLoginText.Text = PlayerModel.instance.displayName;	
		
		// Refills the input with a name entered earlier when the panel is opened again.
		if(tempUsername != string.Empty)
			newLoginInput.Text = tempUsername;
	}
	
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		
		string login = newLoginInput.Text.Trim();
		
		// Any non-word character fails. Because the name is trimmed, only inner characters count,
		// so "ab cd12" is rejected while " abcd12 " passes as "abcd12".
		if (Regex.IsMatch(login, @"[\W]"))
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "LOGIN_NAME_REQ");
		}
		else if (login.Length < 6)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "USERNAME_6_CHARACTERS");
		}
		else if (login.Length > 16)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "ERROR_NAME_TOO_LONG");
		}
		else
		{			
			ServerController.instance.CheckUserNameTaken(login, 
				new ServerController.ConnectionSuccessfulDelegate(CheckUserNameTakenSuccessHandler),
				new ServerController.ConnectionFailedDelegate(CheckUserNameFailedHandler));
					
			// Read later by the success handler and cleared only after a successful rename.
			tempUsername = login;
			yesButton.enabled = false;
		}
	}
	
	protected void CheckUserNameTakenSuccessHandler(Dictionary<string,object> iResult, object iSenderID)
	{
		if (isAccountCreationPanel)
		{
			HideAndDestroyPanel();

			PanelModel.instance.CreateAccountCreatePanel((int)PanelModel.AccountCreatePanelEnum.Password);
		}
		else
		{
			// A first change short-circuits past TrySpendDiamond. Otherwise the rename request
			// goes out only if the diamonds were spent.
			if (PlayerModel.instance.usernameChangeCount == 0 || PlayerModel.instance.TrySpendDiamond(ServerVarsModel.diamondCostChangeName, "ChangeUsername"))
			{
				ServerController.instance.ChangeLoginName(tempUsername,
					new ServerController.ConnectionSuccessfulDelegate(UpdateLoginNameSuccessHandler),
					new ServerController.ConnectionFailedDelegate(UpdateLoginNameFailedHandler));
			}
		}
	}

	protected void CheckUserNameFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string,object> iResult, object iSenderID)
	{	
		// Any failure of the availability check is reported as the name being taken.
		PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "LOGIN_NAME_TAKEN");
		yesButton.enabled = true;
	}
	
	protected void UpdateLoginNameSuccessHandler(Dictionary<string,object> iResult, object iSenderID)
	{
		// The response must hold string values under "login_name" and "display_name"; the casts
		// and indexer depend on both.
		PlayerModel.instance.SetLoginName((string)iResult["login_name"]);
		PlayerModel.instance.SetDisplayName((string)iResult["display_name"]);
		
		tempUsername = string.Empty;
		
		if(AccountController.accountInfoUpdatedDelegate != null)
			AccountController.accountInfoUpdatedDelegate(null);
		
		PanelModel.instance.CreateAlertPanel(null, null, "SUCCESS", "LOGIN_NAME_CHANGED");
		
		Destroy();
	}
	
	protected void UpdateLoginNameFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string,object> iResult, object iSenderID)
	{
		// The error code is matched by substring, so any code containing "403" means too few
		// diamonds and any containing "409" means the name exists.
		if(iErrorCode.Contains("403"))
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "NOT_ENOUGH_DIAMOND");
		}
		else if(iErrorCode.Contains("409"))	// conflict, name existed
		{
			 PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "LOGIN_NAME_EXIST");
		}
		else
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "CONNECTION_FAILED");
		}
		yesButton.enabled = true;
	}
	
	protected override void UpdateLanguage()
	{	
		base.UpdateLanguage();
		UpdatePanel();
	}
}
