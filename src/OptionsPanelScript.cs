/*
 * Options panel, derived from AlertPanelScript, that edits the music, sound and notification
 * settings and opens other screens. Start hooks each button to the HUD camera and its handler,
 * applies the stored settings and fills the labels. Each setting handler picks the next value. Its
 * Set method saves that value to PlayerModel, shows the mute sprite at 0 and calls UpdatePanel,
 * which rewrites every label from the current settings and language. Link-style buttons close the
 * panel and hand off to another model. The language button slides in a flag sub-panel, whose flags
 * set the language and close the panel.
 */
using UnityEngine;

public class OptionsPanelScript : AlertPanelScript
{
	public GameObject languagePanel;
    public GameObject everyplayOptionsPanel;
	public GameObject testButtonsGO;

    public tk2dButton musicButton;
    public tk2dButton soundButton;
	public tk2dButton websiteButton;
	public tk2dButton accountButton;
    public tk2dButton pushNotifButton;
    public tk2dButton everyplayButton;
	public tk2dButton rateButton;
	public tk2dButton languageButton;
    public tk2dButton bankButton;
	public tk2dButton privacyButton;

	public tk2dButton flagUSAButton;
	public tk2dButton flagChinaButton;
	public tk2dButton flagHongKongButton;
	public tk2dButton flagFranceButton;
	public tk2dButton flagJapanButton;
	public tk2dButton flagKoreaButton;
	public tk2dButton flagSpainButton;
	public tk2dButton flagGermanyButton;
	public tk2dButton flagSwedenButton;
	public tk2dButton flagTurkeyButton;
	public tk2dButton flagRussiaButton;
	public tk2dButton flagDutchButton;
	public tk2dButton flagItalyButton;
	public tk2dButton flagNorwayButton;
	public tk2dButton flagDenmarkButton;
	public tk2dButton flagPortugalButton;

	public SpriteText musicLabel;
	public tk2dSprite musicMuteSprite;
	public SpriteText soundLabel;
	public tk2dSprite soundMuteSprite;
    public SpriteText pushNotifLabel;
    public tk2dSprite pushNotifMuteSprite;
    public SpriteText everyplayText;
	public SpriteText websiteLabel;
	public SpriteText accountLabel;
	public SpriteText versionLabel;
	public SpriteText languageLabel;
	public SpriteText rateLabel;
    public SpriteText bankLabel;
    public SpriteText buildInfo;


    /// <summary>
    /// The language sub-panel is shown and hidden by moving its local position; the out position is
    /// far off screen.
    /// </summary>
    private Vector3 LANGUAGE_PANEL_IN_POS = new Vector3( 0, 0, -3 );
	private Vector3 LANGUAGE_PANEL_OUT_POS = new Vector3( 1000, 1000, -3 );
	
	/// <summary>
	/// These are localization keys passed to GetLocalizedString, not display text.
	/// </summary>
	private string locTitle = "OPTIONS";
	private string locMusicLabel = "MUSIC";
	private string locSoundLabel = "SOUND";
    private string locNotificationLabel = "NOTIFICATIONS";
	/// <summary>
	/// Indexed by the push setting, 0 or 1.
	/// </summary>
	private string[] locOnOff = { "OFF", "ON" };
	/// <summary>
	/// Indexed by volume level, so it needs an entry for each index the music and sound handlers
	/// can reach, 0 to AUDIO_VOLUME.Length - 1.
	/// </summary>
	private string[] locVolume = { "OFF", "LOW", "MEDIUM", "HIGH" };
	
    private string locAccount = "USER_ACCOUNT";
    private string locWebsite = "WEBSITE";
	private string languageTitle = "LANGUAGE";
	private string languageValue = "LANGUAGE_VALUE";
	private string rateTitle = "RATE_GAME";
    private string bankTitle = "BANK";
    private string openEveryplaySettings = "EVERYPLAY_SETTINGS";

	/// <summary>
	/// Re-renders all labels after the base class handles a language change.
	/// </summary>
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel ();
	}
	
	/// <summary>
	/// Rebuilds every label's font and text from PlayerModel's settings and the current language;
	/// Start, each Set method and UpdateLanguage call it.
	/// </summary>
	public void UpdatePanel()
	{
		LocalizationModel loc = LocalizationModel.instance;
		loc.SetFontKoreanLineSpacing( title, LocalizationModel.GHFont.BayformanceShadow, false );
		title.Text = loc.GetLocalizedString( locTitle );
		
		loc.SetFontKoreanLineSpacing( musicLabel, LocalizationModel.GHFont.ConsolasBlue, false );
		// E.g. volume 2 shows the localized music word, a colon, a line break and the localized
		// "MEDIUM".
		musicLabel.Text = loc.GetLocalizedString( locMusicLabel ) + ":\n" +
			loc.GetLocalizedString( locVolume[PlayerModel.instance.optionsMusicVolume] );
		loc.SetFontKoreanLineSpacing( soundLabel, LocalizationModel.GHFont.ConsolasBlue, false );
		soundLabel.Text = loc.GetLocalizedString( locSoundLabel ) + ":\n" +
			loc.GetLocalizedString( locVolume[PlayerModel.instance.optionsSoundVolume] );

        loc.SetFontOptionNotificationsButton(pushNotifLabel, LocalizationModel.GHFont.ConsolasBlue, false);
        pushNotifLabel.Text = loc.GetLocalizedString(locNotificationLabel) + ": \n" + loc.GetLocalizedString(locOnOff[PlayerModel.instance.optionsPushNotifications]);

		loc.SetFontKoreanLineSpacing( websiteLabel, LocalizationModel.GHFont.ConsolasBlue, false );
		websiteLabel.Text = loc.GetLocalizedString( locWebsite );
		loc.SetFontKoreanLineSpacing( accountLabel, LocalizationModel.GHFont.ConsolasBlue, false );
		if ( loc.currentLanguage == Language.Dutch )
		{
			// Dutch text is fitted to a 4.9 width; other languages set a fixed 0.65 character size
			// before the text.
			GHTool.SizeTextToMaxWidth( accountLabel, loc.GetLocalizedString( locAccount ), 4.9f );
		}
		else
		{
			accountLabel.SetCharacterSize( (float)(0.65) );
			accountLabel.Text = loc.GetLocalizedString( locAccount );
		}

        loc.SetFontKoreanLineSpacing(rateLabel, LocalizationModel.GHFont.ConsolasBlue, false);
		rateLabel.Text = loc.GetLocalizedString( rateTitle ) + "!";

        loc.SetFontKoreanLineSpacing(bankLabel, LocalizationModel.GHFont.ConsolasBlue, false);
        bankLabel.Text = loc.GetLocalizedString(bankTitle);

		loc.SetFontKoreanLineSpacing( languageLabel, LocalizationModel.GHFont.ConsolasBlue, false );
		languageLabel.Text = loc.GetLocalizedString( languageTitle ) + ":\n" +
			loc.GetLocalizedString( languageValue );

        loc.SetFontKoreanLineSpacing(everyplayText, LocalizationModel.GHFont.ConsolasBlue, false);
        everyplayText.Text = loc.GetLocalizedString(openEveryplaySettings);
		
	}
	
	protected override void Start()
	{
		base.Start();

        // Test mode shows a fixed build stamp label, and below it the test buttons when they are
        // assigned; otherwise both are hidden.
        if (GameModel.isTestMode)
        {
            buildInfo.gameObject.SetActive(true);
            buildInfo.Text = "04/15/2015 10:05:12\nbuilduser";
        }
        else
        {
            buildInfo.gameObject.SetActive(false);
        }

		if ( testButtonsGO != null )
		{
			testButtonsGO.SetActive( GameModel.isTestMode );
		}
		
		// Optional buttons are skipped when not assigned; each hooked one gets the HUD camera as
		// its view camera.
		if ( musicButton != null )
		{
			musicButton.ButtonPressedEvent += MusicButtonHandler;
			musicButton.viewCamera = HUD.instance.hudCamera;
		}

		if ( soundButton != null )
		{
			soundButton.ButtonPressedEvent += SoundButtonHandler;
			soundButton.viewCamera = HUD.instance.hudCamera;
		}

        if (pushNotifButton != null)
        {
            pushNotifButton.ButtonPressedEvent += PushNotifButtonHandler;
            pushNotifButton.viewCamera = HUD.instance.hudCamera;
        }

		if ( websiteButton != null )
		{
			websiteButton.ButtonPressedEvent += WebsiteButtonHandler;
			websiteButton.viewCamera = HUD.instance.hudCamera;
		}

		if ( accountButton != null )
		{
			accountButton.ButtonPressedEvent += AccountButtonHandler;
			accountButton.viewCamera = HUD.instance.hudCamera;
		}

		if ( languageButton != null )
		{
			languageButton.ButtonPressedEvent += LanguageButtonHandler;
			languageButton.viewCamera = HUD.instance.hudCamera;
		}

        if (bankButton != null)
        {
            bankButton.ButtonPressedEvent += BankButtonHandler;
            bankButton.viewCamera = HUD.instance.hudCamera;
        }

		if ( privacyButton != null )
		{
			// An inline handler opens the privacy URL held in ServerVarsModel.
			privacyButton.ButtonPressedEvent += delegate(tk2dButton source) {
				Application.OpenURL( ServerVarsModel.privacyURL );
			};
			privacyButton.viewCamera = HUD.instance.hudCamera;
		}

		if ( rateButton != null )
		{
			rateButton.ButtonPressedEvent += RateButtonHandler;
			rateButton.viewCamera = HUD.instance.hudCamera;
		}

        if (everyplayButton != null)
        {
            everyplayButton.ButtonPressedEvent += EveryplayButtonHandler;
            everyplayButton.viewCamera = HUD.instance.hudCamera;
        }
		
		if ( languagePanel != null )
		{
			// The language sub-panel starts off screen until the language button brings it in.
			languagePanel.transform.localPosition = LANGUAGE_PANEL_OUT_POS;
		}
		
		// Unlike the buttons above, the flags are not null-checked, so each one must be assigned.
		flagUSAButton.viewCamera = HUD.instance.hudCamera;
		flagChinaButton.viewCamera = HUD.instance.hudCamera;
		flagHongKongButton.viewCamera = HUD.instance.hudCamera;
		flagFranceButton.viewCamera = HUD.instance.hudCamera;
		flagJapanButton.viewCamera = HUD.instance.hudCamera;
		flagKoreaButton.viewCamera = HUD.instance.hudCamera;
		flagSpainButton.viewCamera = HUD.instance.hudCamera;
		flagGermanyButton.viewCamera = HUD.instance.hudCamera;
		flagSwedenButton.viewCamera = HUD.instance.hudCamera;
		flagTurkeyButton.viewCamera = HUD.instance.hudCamera;
		flagRussiaButton.viewCamera = HUD.instance.hudCamera;
		flagDenmarkButton.viewCamera = HUD.instance.hudCamera;
		flagNorwayButton.viewCamera = HUD.instance.hudCamera;
		flagItalyButton.viewCamera = HUD.instance.hudCamera;
		flagDutchButton.viewCamera = HUD.instance.hudCamera;
		flagPortugalButton.viewCamera = HUD.instance.hudCamera;
		
		// Every flag shares one handler, which reads the language from the pressed button's
		// EnumLanguage component.
		flagUSAButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagChinaButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagHongKongButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagFranceButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagJapanButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagKoreaButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagSpainButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagGermanyButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagSwedenButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagTurkeyButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagRussiaButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagDenmarkButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagNorwayButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagItalyButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagDutchButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		flagPortugalButton.ButtonPressedEvent += LanguageFlagButtonHandler;
		
		// Each setter writes the stored value back to PlayerModel, sets its mute sprite and
		// refreshes the labels.
		SetMusicSetting( PlayerModel.instance.optionsMusicVolume );
		SetSoundSetting( PlayerModel.instance.optionsSoundVolume );
        SetPushNotificationsSetting(PlayerModel.instance.optionsPushNotifications);
		
		if ( versionLabel != null )
		{
			versionLabel.Text = "v" + GameModel.appVersion;	
		}
		
		// Refreshes the labels again after the version text is set.
		UpdatePanel();
	}
	
	private void MusicButtonHandler( tk2dButton iButton )
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		// Cycles up and wraps around: with 4 entries in AUDIO_VOLUME, level 3 goes back to 0.
		SetMusicSetting( (PlayerModel.instance.optionsMusicVolume + 1) % SoundController.AUDIO_VOLUME.Length );
	}
	
	private void SoundButtonHandler( tk2dButton iButton )
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		// Same cycle as music, for the sound volume.
		SetSoundSetting( (PlayerModel.instance.optionsSoundVolume + 1) % SoundController.AUDIO_VOLUME.Length );
	}

    private void PushNotifButtonHandler(tk2dButton iButton)
    {
        //Sound feedback for on every button!!!
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        // 0 becomes 1; any other value becomes 0.
        int val = 0;
        if (PlayerModel.instance.optionsPushNotifications == 0)
            val = 1;
        SetPushNotificationsSetting(val);
    }
	
	private void WebsiteButtonHandler(tk2dButton iButton)
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		// Destroy() closes this options panel before the website opens. The account, rate and flag
		// handlers also close it first, while the bank handler opens the bank before closing.
		Destroy();
		AdsModel.instance.ShowFacebookWebsite();
	}
	
	private void AccountButtonHandler( tk2dButton iButton )
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		Destroy();
		// Hands the press to the same routine the player info button uses.
		PlayerInfoButtonScript.HandleAccountButtonPressed();
	}
	
	private void LanguageButtonHandler(tk2dButton iButton)
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		// Brings the flag sub-panel in while the options panel stays open.
		ShowLanguagePanel();
	}

    private void BankButtonHandler(tk2dButton iButton)
    {
        //Sound feedback for on every button!!!
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        IAPModel.instance.ShowBankPanel();
        Destroy(); //close options panel
    }
	
	private void ShowLanguagePanel()
	{
		languagePanel.transform.localPosition = LANGUAGE_PANEL_IN_POS;
	}
	
	private void LanguageFlagButtonHandler( tk2dButton iButton )
	{
		//Sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		// Hides the flag sub-panel before switching language and closing the panel.
		languagePanel.transform.localPosition = LANGUAGE_PANEL_OUT_POS;
		
		// The flag button's EnumLanguage component names the language to set.
		EnumLanguage enumLanguage = iButton.GetComponent<EnumLanguage>();
		LocalizationModel.instance.SetLanguage( enumLanguage.language );
		Destroy();
	}

    private void RateButtonHandler(tk2dButton iButton)
    {
        //Sound feedback for on every button!!!
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        Destroy(); //close options panel
        AdsModel.instance.ShowRateGamePage();
    }

    private void EveryplayButtonHandler(tk2dButton iButton)
    {
        // Amazon store builds get a localized not-supported alert moved to z -20. Devices that
        // can't run Everyplay get an alert shifted 2 units in z. Otherwise the Everyplay options
        // prefab is spawned.
        if (GameModel.isAmazonAppStore)
        {
            LocalizationModel l = LocalizationModel.instance;
            AlertPanelScript panel = PanelModel.instance.CreateAlertPanel(l.GetLocalizedString("NOT_SUPPORTED"), l.GetLocalizedString("REPLAY_UNSUPPORTED"));
            panel.gameObject.transform.position = new Vector3(panel.gameObject.transform.position.x, panel.gameObject.transform.position.y, -20);
        }
        else if (!EveryplayController.CanDoEveryPlay())
        {
            AlertPanelScript panel = PanelModel.instance.CreateAlertPanel("Everyplay", "EVERYPLAY_UNSUPPORTED");
            panel.gameObject.transform.position += new Vector3(0, 0, -2);
        }
        else
        {
            Instantiate(everyplayOptionsPanel);
        }
    }

	/// <summary>
	/// Saves the level, shows the mute sprite only at level 0 and refreshes the labels so the level
	/// name updates.
	/// </summary>
	private void SetMusicSetting( int iVolume )
	{
        PlayerModel.instance.SetOptionsMusic(iVolume);
		
		if ( iVolume == 0 )
		{
			musicMuteSprite.gameObject.SetActive( true );
		}
		else
		{
			musicMuteSprite.gameObject.SetActive( false );
		}
		
		UpdatePanel();
	}

    private void SetPushNotificationsSetting(int enabled)
    {
        // The value must be 0 or 1, since UpdatePanel indexes locOnOff with it.
        PlayerModel.instance.SetPushNotifications(enabled); //0, 1

		if ( enabled == 0 )
		{
            pushNotifMuteSprite.gameObject.SetActive( true );
		}
		else
		{
            pushNotifMuteSprite.gameObject.SetActive( false );
		}
		
		UpdatePanel();
    }
	
	private void SetSoundSetting( int iVolume )
	{
		PlayerModel.instance.SetOptionsSound( iVolume );
		
		if ( iVolume == 0 )
		{
			soundMuteSprite.gameObject.SetActive( true );
		}
		else
		{
			soundMuteSprite.gameObject.SetActive( false );
		}
		
		UpdatePanel();
	}
}
