/*
 * Alert panel that asks for a username to look up. Confirming runs the base yes handling and then
 * opens a player-info panel for the typed name. Its own UpdateLanguage sets fonts and localized
 * text without calling the base version.
 */
using UnityEngine;

public class AddFriendPanelScript : AlertPanelScript 
{
	public tk2dUITextInput usernameInput;
	public static AddFriendPanelScript instance;
   	public SpriteText usernameLabel;
		
	protected override void Awake()	
	{
		base.Awake();
		instance = this;
	}
	
	/// <summary>
	/// The text is passed on unchecked, so an empty input opens the info panel with an empty name.
	/// </summary>
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		string username = usernameInput.Text;
		PanelModel.instance.CreatePlayerInfoPanel( username );


	}
	
	/// <summary>
	/// Only makes the description visible; its text is not set here.
	/// </summary>
	public void SetFriendNotFound()
	{
		description.gameObject.SetActive(true);
	}

	/// <summary>
	/// Does not call base.UpdateLanguage, so the title, both buttons and the label get all their
	/// fonts and text here.
	/// </summary>
	protected override void UpdateLanguage ()
	{
		LocalizationModel loc = LocalizationModel.instance;
		
		loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		loc.SetFont(yesButtonText, LocalizationModel.GHFont.BayformanceShadow);
		loc.SetFont(noButtonText, LocalizationModel.GHFont.BayformanceShadow);
		loc.SetFont(usernameLabel, LocalizationModel.GHFont.BayformanceBlue);
		
		title.Text = loc.GetLocalizedString("SEARCH_USER");
		yesButtonText.Text = loc.GetLocalizedString("SEARCH");
		noButtonText.Text = loc.GetLocalizedString("CANCEL");
		usernameLabel.Text = loc.GetLocalizedString("USERNAME");
	}
}
