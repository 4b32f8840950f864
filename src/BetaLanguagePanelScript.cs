using UnityEngine;

/// <summary>
/// Asks a player whose device is not in English which language to play in. Picking one sets it
/// and closes the panel; on a new game the new adventure then starts, so the panel cannot be
/// closed without a pick.
/// </summary>
public class BetaLanguagePanelScript : AlertPanelScript
{
	public tk2dButton englishButton;
	public tk2dButton dutchButton;
	public tk2dButton russianButton;
	public tk2dButton chineseSimpButton;
	public SpriteText englishButtonText;
	public SpriteText dutchButtonText;
	public SpriteText russianButtonText;
	public SpriteText chineseSimpButtonText;
	
	private bool needToStartNewAdventure;
	
	protected override void Start()
	{
		base.Start();
		
		englishButton.ButtonPressedEvent += LanguageButtonHandler;
		dutchButton.ButtonPressedEvent += LanguageButtonHandler;
		russianButton.ButtonPressedEvent += LanguageButtonHandler;
		chineseSimpButton.ButtonPressedEvent += LanguageButtonHandler;
		if(HUD.instance != null)
		{
			englishButton.viewCamera = HUD.instance.hudCamera;
			dutchButton.viewCamera = HUD.instance.hudCamera;
			russianButton.viewCamera = HUD.instance.hudCamera;
			chineseSimpButton.viewCamera = HUD.instance.hudCamera;
		}
		
		yesButton.gameObject.SetActive(false);
		noButton.gameObject.SetActive(false);
		
		UpdateLanguage();
	}
	
	public void SetNeedToStartNewAdventrue(bool iNeedToStartNewAdventure)
	{
		needToStartNewAdventure = iNeedToStartNewAdventure;
		if(needToStartNewAdventure)
		{
			MakePanelNotClosable();
		}
	}
	
	private void LanguageButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		Language language = Language.English;
		if(iButton == dutchButton)
		{
			language = Language.Dutch;
		}
		else if(iButton == russianButton)
		{
			language = Language.Russian;
		}
		else if(iButton == chineseSimpButton)
		{
			language = Language.ChineseSimp;
		}
		LocalizationModel.instance.SetLanguage(language);
		
		HideAndDestroyPanel();
		if(needToStartNewAdventure)
		{
			LoadingModel.instance.StartNewAdventure();
		}
	}
	
	/// <summary>
	/// Each language's button keeps its own name, so a player can find it in any language.
	/// </summary>
	protected override void UpdateLanguage()
	{
		LocalizationModel loc = LocalizationModel.instance;
		
		loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		title.Text = loc.GetLocalizedString("LANGUAGE");
		loc.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
		description.Text = loc.GetLocalizedString("CHOOSE_LANGUAGE");
		
		englishButtonText.Text = "English";
		dutchButtonText.Text = "Nederlands";
		russianButtonText.Text = "Русский";
		chineseSimpButtonText.Text = "简体中文";
	}
}
