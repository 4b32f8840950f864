/*
 * Alert panel offering free diamonds three ways: an offer wall, following on Twitter and liking on
 * Facebook. Start wires the three buttons, writes the social reward amounts and shows the
 * offer-wall row only when a server variable allows it. UpdatePanel applies fonts and localized
 * texts and is rerun on language change. Each button hides its row when needed, starts its action
 * and closes the panel.
 */
using UnityEngine;

public class FreeDiamondsPanelScript : AlertPanelScript
{
	private string locTitle = "FREE_DIAMOND";
	private string locDescription = string.Empty;
	private string locYesButtonText = string.Empty;
	private string locNoButtonText = string.Empty;
	
	private string locOfferLabel = "FREE_DIAMONDS2";
	private string locOfferText = "FREE";
	private string locTwitterLabel = "FOLLOW_TWITTER";
	private string locFacebookLabel = "LIKE_FACEBOOK";
	
	public SpriteText offerLabel;
	public SpriteText offerText;
	public SpriteText twitterLabel;
	public SpriteText twitterText;
	public SpriteText facebookLabel;
	public SpriteText facebookText;
	
	public tk2dButton offerButton;
	public tk2dButton twitterButton;
	public tk2dButton facebookButton;
	
	protected override void Start()
	{
		base.Start();
		offerButton.ButtonPressedEvent += OfferButtonHandler;
		twitterButton.ButtonPressedEvent += TwitterButtonHandler;
		facebookButton.ButtonPressedEvent += FacebookButtonHandler;
		
		// Reward amounts come from AdsModel and are set once here, not on language change.
		twitterText.Text = "x" + AdsModel.instance.GetEvtaZoAdsRewardAmount(EvtaZoAdsType.FollowTwitter);
		facebookText.Text = "x" + AdsModel.instance.GetEvtaZoAdsRewardAmount(EvtaZoAdsType.LikeFacebook);
	
		// The offer-wall row is shown or hidden once, here.
		offerButton.transform.parent.gameObject.SetActive(ServerVarsModel.canDoTapjoyOfferWall);
		UpdatePanel();
	}
	
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}
	
	public void UpdatePanel()
	{
		LocalizationModel locModel = LocalizationModel.instance;
		
		locModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		// The title is upper-cased after localization.
		title.Text = locModel.GetLocalizedString(locTitle).ToUpper();
		
		locModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
		description.Text = locModel.GetLocalizedString(locDescription);
		
		locModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas);
		yesButtonText.Text = locModel.GetLocalizedString(locYesButtonText);
		
		locModel.SetFont(noButtonText, LocalizationModel.GHFont.Consolas);
		noButtonText.Text = locModel.GetLocalizedString(locNoButtonText);
		
		//Free diamonds
		locModel.SetFontKoreanLineSpacing(offerLabel, LocalizationModel.GHFont.ConsolasBlue);
		offerLabel.Text = locModel.GetLocalizedString(locOfferLabel);
		
		Vector3 tempPos = offerLabel.gameObject.transform.localPosition;
		// Russian text gets a higher offer-label position than other languages.
		if (locModel.currentLanguage == Language.Russian)
		{
			tempPos.y = 0.5f;
		} else {
			tempPos.y = -0.0144f;
		}
		offerLabel.gameObject.transform.localPosition = tempPos;
		locModel.SetFont(offerText, LocalizationModel.GHFont.BayformanceBlue);
		// Shrinks the offer text to fit a width of 5.5.
		GHTool.SizeTextToMaxWidth(offerText, locModel.GetLocalizedString(locOfferText).ToUpper(), 5.5f);
		
		//Twitter
		locModel.SetFontKoreanLineSpacing(twitterLabel, LocalizationModel.GHFont.ConsolasBlue);
		twitterLabel.Text = locModel.GetLocalizedString(locTwitterLabel);
		
		//Facebook
		locModel.SetFontKoreanLineSpacing(facebookLabel, LocalizationModel.GHFont.ConsolasBlue);
		facebookLabel.Text = locModel.GetLocalizedString(locFacebookLabel);
		
		// Social rows the player has already completed stay hidden, rechecked each time
		// UpdatePanel runs.
		facebookButton.transform.parent.gameObject.SetActive(!PlayerModel.instance.doneEvtaZoAdsFacebook);
		twitterButton.transform.parent.gameObject.SetActive(!PlayerModel.instance.doneEvtaZoAdsTwitter);
	}
	
	void OfferButtonHandler(tk2dButton sender)
	{
		// Marks the player so an ads reward is checked at the next sync, before the Tapjoy offer
		// wall opens.
		PlayerModel.instance.SetToCheckAdsRewardOnSync();
		TapjoyPlugin.ShowOffers();
		Destroy();
	}
	
	void TwitterButtonHandler(tk2dButton sender)
	{
		// The row is hidden before the action starts so it cannot be pressed again.
		twitterButton.transform.parent.gameObject.SetActive(false);
		AdsModel.instance.DoEvtaZoAds(EvtaZoAdsType.FollowTwitter);
		Destroy();
	}
	
	void FacebookButtonHandler(tk2dButton sender)
	{
		facebookButton.transform.parent.gameObject.SetActive(false);
		AdsModel.instance.DoEvtaZoAds(EvtaZoAdsType.LikeFacebook);
		Destroy();
	}
}
