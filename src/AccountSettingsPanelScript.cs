/*
 * Shows the player's account details in an alert panel and lets the player change them: username,
 * password or Facebook real name, email, avatar, country flag, Facebook link and logout. Start
 * wires the button events and subscribes to account-info updates. Those updates and language
 * changes both re-run UpdatePanel, which rebuilds all text and visibility from PlayerModel and
 * FacebookModel. Most buttons play a tap sound and open another panel through PanelModel. The
 * real-name toggle only changes FacebookModel until the panel is closed, and the flag button locks
 * itself while its server request runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountSettingsPanelScript : AlertPanelScript 
{
	public SpriteText usernameLabel;
	public SpriteText usernameText;
	public SpriteText passwordLabel;
	public SpriteText passwordText;
	public SpriteText emailLabel;
	public SpriteText emailText;
    public SpriteText realNameLabel;
    public SpriteText realNameText;
    public SpriteText realNameButtonText;
	public tk2dButton usernameButton;
	public tk2dButton passwordButton;
	public tk2dButton emailButton;
    public tk2dButton realNameButton;
	public tk2dButton avatarButton;
    public tk2dButton facebookButton;
    public SpriteText facebookButtonText;
	public tk2dButton logoutButton;
	public SpriteText logoutButtonText;
	public tk2dSprite avatarSprite;
    public GameObject facebookSprite;

    public SpriteText countryLabel;
    public tk2dButton activeFlag;
    public tk2dSprite activeFlagSprite;
    public tk2dSprite inactiveFlagCrossoutSprite;

	/// <summary>
	/// Points at the most recently awakened panel, so other code can reach the open account panel.
	/// </summary>
	public static AccountSettingsPanelScript instance;
	
	/// <summary>
	/// Keys passed to GetLocalizedString, not display text.
	/// </summary>
	private string panelTitle = "ACCOUNT_SETTINGS";
	private string panelDescriptionNoFB = "LINK_FACEBOOK";
	private string panelDescriptionFB = "FACEBOOK_DO_UNLINK";
	private string panelYesButtonText = "CONFIRM";
	private string panelNoButtonText = "CANCEL";
	private string panelUsernameLabel = "USERNAME";
	private string panelPasswordLabel = "PASSWORD";
	private string panelEmailLabel = "EMAIL";
    private string panelRealNameLabel = "REAL_NAME";
    private string panelNoFacebookButtonLabel = "LINK";
	private string panelFacebookButtonLabel = "UNLINK";
	private string panelLogoutButtonLabel = "LOGOUT";
    private string panelRealNameButtonShowLabel = "SHOW";
    private string panelRealNameButtonHideLabel = "HIDE";
	private string locLogoutConfirmationTitle = "LOGOUT";
	private string locLogoutConfirmationDescription = "LOGOUT_DESC";
    private string panelCountryLabel = "COUNTRY";

	public enum PanelStates
	{
		NoFacebook,
		Facebook
	}

	// Use this for initialization
	protected override void Awake () 
	{
		base.Awake();
		instance = this;
	}

	protected override void Start()	
	{
		base.Start();
		
		// The static delegate is removed again in OnDestroy; otherwise it would keep calling this
		// panel after it is destroyed.
		AccountController.accountInfoUpdatedDelegate += AccountInfoUpdatedHandler;

		// Each button is given the HUD camera to test touches against.
		usernameButton.viewCamera = HUD.instance.hudCamera;
		passwordButton.viewCamera = HUD.instance.hudCamera;
		emailButton.viewCamera = HUD.instance.hudCamera;
        realNameButton.viewCamera = HUD.instance.hudCamera;
		logoutButton.viewCamera = HUD.instance.hudCamera;
		avatarButton.viewCamera = HUD.instance.hudCamera;
        facebookButton.viewCamera = HUD.instance.hudCamera;
		
		usernameButton.ButtonPressedEvent += UsernameButtonHandler;
		passwordButton.ButtonPressedEvent += PasswordButtonHandler;
		emailButton.ButtonPressedEvent += EmailButtonHandler;
        realNameButton.ButtonPressedEvent += RealNameButtonHandler;
		avatarButton.ButtonPressedEvent += AvatarButtonHandler;
		logoutButton.ButtonPressedEvent += LogoutButtonHandler;
		facebookButton.ButtonPressedEvent += FacebookButtonHandler;

        activeFlag.ButtonPressedEvent += HandleActiveFlagButton;

		// Runs before the repositioning below, so both the password and real-name rows already
		// have their visibility set.
		UpdatePanel();

        // The real-name row is moved onto the password row's slot. UpdatePanel only ever shows one
        // of the two, so they never overlap on screen.
        realNameLabel.transform.position = passwordLabel.transform.position;
        realNameText.transform.position = passwordText.transform.position;
        realNameButton.transform.position = passwordButton.transform.position;
	}
	
	/// <summary>
	/// RealNameButtonHandler only changes the local model. Here, on close, a linked account sends
	/// its current displayRealName choice to the server once, with no callbacks, so the result is
	/// not checked.
	/// </summary>
	protected override void SmallCloseButtonHandler(tk2dButton iButton)
    {
		base.SmallCloseButtonHandler(iButton);
        // Skips the server call when there is no FacebookModel instance.
        if (FacebookModel.instance != null && FacebookModel.instance.isLinkedToFacebook)
        {
            bool displayRealName = FacebookModel.instance.displayRealName;
            ServerController.instance.FacebookDisplayRealName(displayRealName, null, null, null);
        }
    }
	
	protected override void OnDestroy()
	{
		AccountController.accountInfoUpdatedDelegate -= AccountInfoUpdatedHandler;
		base.OnDestroy();
	}

	/// <summary>
	/// Sets every row, text, font and colour outright instead of toggling them. Calling it again
	/// after any model change brings the whole panel up to date.
	/// </summary>
	public void UpdatePanel()
	{
		// Linked accounts show the real-name row in place of the password row; unlinked accounts
		// show the password row.
		if (FacebookModel.instance.isLinkedToFacebook)
		{
			passwordLabel.gameObject.SetActive(false);
			passwordText.gameObject.SetActive(false);
			passwordButton.gameObject.SetActive(false);

			realNameLabel.gameObject.SetActive(true);
            realNameText.gameObject.SetActive(true);
            realNameButton.gameObject.SetActive(true);
		}
		else
		{
			passwordLabel.gameObject.SetActive(true);
			passwordText.gameObject.SetActive(true);
			passwordButton.gameObject.SetActive(true);

			realNameLabel.gameObject.SetActive(false);
            realNameText.gameObject.SetActive(false);
            realNameButton.gameObject.SetActive(false);
		}

        // Avatar 0 shows the Facebook profile picture texture. A positive ID picks a sprite by
        // name, for example 3 gives "PlayerAvatar3". A negative ID matches neither branch, so the
        // avatar visibility stays as it was.
        if (PlayerModel.instance.avatarID == 0)
        {
            facebookSprite.SetActive(true);
            avatarSprite.gameObject.SetActive(false);

            facebookSprite.renderer.material.mainTexture = FacebookModel.instance.profilePicture;
        }
        else if (PlayerModel.instance.avatarID > 0)
        {
            facebookSprite.SetActive(false);
            avatarSprite.gameObject.SetActive(true);

            avatarSprite.spriteId = avatarSprite.GetSpriteIdByName("PlayerAvatar" + PlayerModel.instance.avatarID);
        }
		
		LocalizationModel loc = LocalizationModel.instance;
		
		loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		title.Text = loc.GetLocalizedString(panelTitle);

        loc.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
        if (FacebookModel.instance.isLinkedToFacebook)
        {
            description.Text = loc.GetLocalizedString(panelDescriptionFB);
        }
        else
        {
            // The "[XXX]" placeholder in the localized text is replaced with 200. The description
            // is then fitted to its maxWidth instead of being assigned directly.
            string link = loc.GetLocalizedString("LINK_FACEBOOK");
            link = GHTool.ReplaceStringInString(link, "[XXX]", (200).ToString() + string.Empty);
            GHTool.SizeTextToMaxWidth(description, link, description.maxWidth);
        }
		
		loc.SetFontAccountPanelTypes(usernameLabel);
		usernameLabel.Text = loc.GetLocalizedString(panelUsernameLabel) + ":";

		loc.SetFont(usernameText, LocalizationModel.GHFont.ConsolasGrey);
		usernameText.Text = PlayerModel.instance.displayName;
		
		loc.SetFontAccountPanelTypes(passwordLabel);
		passwordLabel.Text = loc.GetLocalizedString(panelPasswordLabel) + ":";
		
		loc.SetFont(passwordText, LocalizationModel.GHFont.ConsolasGrey);
		passwordText.Text = "*******";
		
		loc.SetFontAccountPanelTypes(emailLabel);
		emailLabel.Text = loc.GetLocalizedString(panelEmailLabel) + ":";
		
		loc.SetFont(emailText, LocalizationModel.GHFont.ConsolasGrey);
		// A null email is shown as an empty field.
		if(PlayerModel.instance.email == null)
        {
		    emailText.Text = string.Empty;
        }
        else
        {
		    emailText.Text = PlayerModel.instance.email;
        }

        loc.SetFontAccountPanelTypes(realNameLabel);
        realNameLabel.Text = loc.GetLocalizedString(panelRealNameLabel) + ":";

        loc.SetFont(realNameText, LocalizationModel.GHFont.ConsolasGrey);
        loc.SetFont(realNameButtonText, LocalizationModel.GHFont.BayformanceBlue);
        // The text and the button label are opposites: the name shown pairs with HIDE, and the
        // mask shown pairs with SHOW.
        if (FacebookModel.instance.displayRealName)
        {
            realNameText.Text = FacebookModel.instance.realName;
            realNameButtonText.Text = panelRealNameButtonHideLabel;
        }
        else
        {
            realNameText.Text = "******";
            realNameButtonText.Text = panelRealNameButtonShowLabel;
        }
		
        loc.SetFont(facebookButtonText, LocalizationModel.GHFont.Consolas);
        if (FacebookModel.instance.isLinkedToFacebook)
        {
            // The Facebook button label is fitted to width 5.0 and the logout label to 4.7.
            GHTool.SizeTextToMaxWidth(facebookButtonText, loc.GetLocalizedString(panelFacebookButtonLabel), 5.0f);
        }
        else
        {
            GHTool.SizeTextToMaxWidth(facebookButtonText, loc.GetLocalizedString(panelNoFacebookButtonLabel), 5.0f);
        }

        loc.SetFont(logoutButtonText, LocalizationModel.GHFont.Consolas);
		GHTool.SizeTextToMaxWidth(logoutButtonText, loc.GetLocalizedString(panelLogoutButtonLabel), 4.7f);

        loc.SetFontAccountPanelTypes(countryLabel);
        countryLabel.Text = loc.GetLocalizedString(panelCountryLabel) + ":";

        // A shown flag is white with no crossout; a hidden flag is gray with the crossout drawn
        // over it.
        if (PlayerModel.instance.showFlag)
        {
            activeFlagSprite.color = Color.white;
            inactiveFlagCrossoutSprite.renderer.enabled = false;
        }
        else
        {
            activeFlagSprite.color = Color.gray;
            inactiveFlagCrossoutSprite.renderer.enabled = true;
        }

        // The sprite is looked up by country code, for example "US" gives "FlagUS". If SetSprite
        // reports no such sprite, "FlagEarth" is used instead.
        string flagName = "Flag" + PlayerModel.instance.countryCode;
        if (!activeFlagSprite.SetSprite(flagName))
        {
            flagName = "FlagEarth";
            activeFlagSprite.SetSprite(flagName);
        }
    }

	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}

	/// <summary>
	/// The info argument is ignored; everything is re-read from the models.
	/// </summary>
	protected void AccountInfoUpdatedHandler(Object info)
	{
		UpdatePanel();
	}

	protected void UsernameButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreateChangeUsernamePanel();
	}
	
	protected void PasswordButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreateChangePasswordPanel();
	}
	
	protected void AvatarButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreateChangeAvatarPanel();
	}
	
	protected void EmailButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreateChangeEmailPanel();
	}

    /// <summary>
    /// Reads the current setting, draws the opposite state, then stores the negated value in
    /// FacebookModel. The server learns of it only in SmallCloseButtonHandler.
    /// </summary>
    protected void RealNameButtonHandler(tk2dButton iButton)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);

        bool isShow = FacebookModel.instance.displayRealName;

        if (!isShow)
        {
            realNameText.Text = FacebookModel.instance.realName;
            realNameButtonText.Text = panelRealNameButtonHideLabel;
        }
        else
        {
            realNameText.Text = "******";
            realNameButtonText.Text = panelRealNameButtonShowLabel;
        }

        FacebookModel.instance.ShowRealName(!isShow);
    }

	protected void LogoutButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);

		// Only a confirm callback is given, so cancelling does nothing.
		PanelModel.instance.CreateConfirmationPanel( LogoutConfirmationHandler, null, null, locLogoutConfirmationTitle, locLogoutConfirmationDescription );
	}

	/// <summary>
	/// The cleared token is saved before ResetGame, so the logout persists through the reset.
	/// </summary>
	protected void LogoutConfirmationHandler(PanelScript panelScript)
	{
		PlayerModel.instance.SetAuthToken( string.Empty );
		SaveModel.instance.SaveGame();

		LoadingModel.instance.ResetGame();
	}

    /// <summary>
    /// A linked account opens the change-password panel in unlink mode. An unlinked account starts
    /// the Facebook link, with FacebookModel handling the result.
    /// </summary>
    protected void FacebookButtonHandler(tk2dButton iButton)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        if (FacebookModel.instance.isLinkedToFacebook)
        {
            ChangePasswordPanelScript panelScript = PanelModel.instance.CreateChangePasswordPanel();
            panelScript.SetFacebookUnlinkMode();
        }
        else
        {
            AccountController.instance.LinkWithFacebook(new AccountController.AccountCallback(FacebookModel.LinkWithFacebookHandler));
        }
    }
		
	/// <summary>
	/// Disabling the button stops repeat taps while the request runs, and the sprites gray out as
	/// feedback. The requested value !showFlag is also passed as the sender ID, so the success
	/// callback knows which value the server applied.
	/// </summary>
	private void HandleActiveFlagButton(tk2dButton iSender)
	{
        activeFlag.enabled = false;
		activeFlagSprite.color = Color.gray;
        inactiveFlagCrossoutSprite.color = Color.gray;
        ServerController.instance.UpdateGeolocation(!PlayerModel.instance.showFlag, ChangeShowFlagSuccessful, ChangeShowFlagFailed, !PlayerModel.instance.showFlag);
	}
	
	/// <summary>
	/// iSenderID is the bool requested in HandleActiveFlagButton. It is stored in PlayerModel, the
	/// flag is redrawn from it, and the button is enabled again.
	/// </summary>
	private void ChangeShowFlagSuccessful(Dictionary<string, object> iResult, object iSenderID)
	{       
		if(GameModel.isTestMode)
		{
			Debug.Log( "Update Geo Loc: " + iResult.ToString() );
		}
        bool showFlag = (bool)iSenderID;
        PlayerModel.instance.SetShowFlag(showFlag);
        if (PlayerModel.instance.showFlag)
        {
			activeFlagSprite.color = Color.white;
            inactiveFlagCrossoutSprite.renderer.enabled = false;
        }
        else
        {
			activeFlagSprite.color = Color.gray;
            // The crossout was grayed during the request, so its colour is restored before it is
            // shown.
            inactiveFlagCrossoutSprite.color = Color.white;
            inactiveFlagCrossoutSprite.renderer.enabled = true;
        }

        activeFlag.enabled = true;
	}
	
	/// <summary>
	/// On failure PlayerModel is left unchanged. The flag is redrawn from the existing showFlag and
	/// the button is enabled again, so the panel returns to its state before the tap.
	/// </summary>
	private void ChangeShowFlagFailed(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		if(GameModel.isTestMode)
		{
			Debug.LogError( "Update Geo Loc Error " + iErrorCode + ": " + iErrorMessage );
		}
        if (PlayerModel.instance.showFlag)
        {
			activeFlagSprite.color = Color.white;
            inactiveFlagCrossoutSprite.renderer.enabled = false;
        }
        else
        {
			activeFlagSprite.color = Color.gray;
            inactiveFlagCrossoutSprite.color = Color.white;
            inactiveFlagCrossoutSprite.renderer.enabled = true;
        }
        activeFlag.enabled = true;
	}
}
