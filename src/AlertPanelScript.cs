using UnityEngine;

/// <summary>
/// A dialog: title, description, Yes/No buttons, a small close button (the X) and a big close
/// button (the dark screen behind the panel). Each button runs its handler, which subclasses
/// override, and then the delegate the creator passed. The texts given as localization keys are
/// looked up again on every language change.
/// </summary>
public class AlertPanelScript : PanelScript
{
	public delegate void YesButtonDelegate(PanelScript iPanelScript);
	public delegate void NoButtonDelegate(PanelScript iPanelScript);
	public delegate void CloseButtonDelegate(PanelScript iPanelScript);
	
	public SpriteText title;
	public SpriteText description;
	public tk2dButton yesButton;
	public SpriteText yesButtonText;
	public tk2dButton noButton;
	public SpriteText noButtonText;
	public tk2dButton smallCloseButton;
	public tk2dButton bigCloseButton;
	public tk2dSprite darkBackgroundImage;
	
	public YesButtonDelegate yesButtonDelegate;
	public NoButtonDelegate noButtonDelegate;
	public CloseButtonDelegate closeButtonDelegate;
	
	/// <summary>
	/// Yes closes the panel before its delegate runs; set false when the delegate or the subclass
	/// closes it. No is a cancel and always closes the panel.
	/// </summary>
	public bool pressButtonDestroyPanel = true;
	/// <summary>
	/// A tap on the dark screen behind the panel closes it like the X.
	/// </summary>
	public bool bigCloseButtonNeedToDestroyPanel = true;
	public bool playClickSound = true;
	
	// Localization keys (or plain text) of the base texts; null leaves the text as the subclass sets it.
	private string titleKey;
	private string descriptionKey;
	private string yesButtonKey;
	private string noButtonKey;
	
	protected virtual void Awake()
	{
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
	}
	
	protected virtual void Start()
	{
		if(HUD.instance != null)
		{
			yesButton.viewCamera = HUD.instance.hudCamera;
			noButton.viewCamera = HUD.instance.hudCamera;
			smallCloseButton.viewCamera = HUD.instance.hudCamera;
			bigCloseButton.viewCamera = HUD.instance.hudCamera;
		}
		
		yesButton.ButtonPressedEvent += YesButtonHandler;
		noButton.ButtonPressedEvent += NoButtonHandler;
		smallCloseButton.ButtonPressedEvent += SmallCloseButtonHandler;
		bigCloseButton.ButtonPressedEvent += BigCloseButtonHandler;
		UpdateLanguage();
	}
	
	/// <summary>
	/// The device's back key works as the X on the front panel, if that panel can be closed.
	/// </summary>
	protected virtual void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) &&
			PanelModel.allPanels.Count > 0 &&
			PanelModel.allPanels[PanelModel.allPanels.Count - 1] == this &&
			smallCloseButton.gameObject.activeInHierarchy)
		{
			SmallCloseButtonHandler(smallCloseButton);
		}
	}
	
	protected virtual void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		PanelModel.allPanels.Remove(this);
		UpdateTouchable();
	}
	
	/// <summary>
	/// Sets the base texts; each is a localization key or a text already made. A null text is left
	/// as it is.
	/// </summary>
	public void SetPanelTexts(string iTitle, string iDescription, string iYesButtonText, string iNoButtonText)
	{
		titleKey = iTitle;
		descriptionKey = iDescription;
		yesButtonKey = iYesButtonText;
		noButtonKey = iNoButtonText;
		UpdateTexts();
	}
	
	public void SetYesButtonText(string iText)
	{
		yesButtonKey = iText;
		UpdateTexts();
	}
	
	public void SetNoButtonText(string iText)
	{
		noButtonKey = iText;
		UpdateTexts();
	}
	
	public void ShowSmallCloseButton(bool iShow)
	{
		smallCloseButton.gameObject.SetActive(iShow);
	}
	
	/// <summary>
	/// Neither the X nor the dark screen closes the panel any more; only its own buttons do.
	/// </summary>
	public void MakePanelNotClosable()
	{
		bigCloseButtonNeedToDestroyPanel = false;
		ShowSmallCloseButton(false);
	}
	
	public void HideAndDestroyPanel()
	{
		Hide();
		Destroy();
	}
	
	public override void Hide()
	{
		base.Hide();
		gameObject.SetActive(false);
	}
	
	protected virtual void UpdateLanguage()
	{
		UpdateTexts();
	}
	
	private void UpdateTexts()
	{
		LocalizationModel loc = LocalizationModel.instance;
		if(titleKey != null)
		{
			loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
			title.Text = loc.GetLocalizedString(titleKey);
		}
		if(descriptionKey != null)
		{
			loc.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
			description.Text = loc.GetLocalizedString(descriptionKey);
		}
		if(yesButtonKey != null)
		{
			loc.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas);
			yesButtonText.Text = loc.GetLocalizedString(yesButtonKey);
		}
		if(noButtonKey != null)
		{
			loc.SetFont(noButtonText, LocalizationModel.GHFont.Consolas);
			noButtonText.Text = loc.GetLocalizedString(noButtonKey);
		}
	}
	
	protected virtual void YesButtonHandler(tk2dButton iButton)
	{
		if(playClickSound) SoundController.instance.PlaySound(SoundEnum.TapButton1);
		if(pressButtonDestroyPanel) HideAndDestroyPanel();
		if(yesButtonDelegate != null) yesButtonDelegate(this);
	}
	
	protected virtual void NoButtonHandler(tk2dButton iButton)
	{
		if(playClickSound) SoundController.instance.PlaySound(SoundEnum.TapButton1);
		HideAndDestroyPanel();
		if(noButtonDelegate != null) noButtonDelegate(this);
	}
	
	protected virtual void SmallCloseButtonHandler(tk2dButton iButton)
	{
		if(playClickSound) SoundController.instance.PlaySound(SoundEnum.TapButton1);
		HideAndDestroyPanel();
		if(closeButtonDelegate != null) closeButtonDelegate(this);
	}
	
	private void BigCloseButtonHandler(tk2dButton iButton)
	{
		if(bigCloseButtonNeedToDestroyPanel)
		{
			SmallCloseButtonHandler(iButton);
		}
	}
}
