/*
 * Alert panel that fills its title, description and "full" label with localized friendly-match
 * texts; it overrides UpdateLanguage without calling the base version.
 */
using UnityEngine;

public class FriendlyMatchPanelScript : AlertPanelScript
{
	public SpriteText fullText;
	
	protected override void UpdateLanguage()
	{
		LocalizationModel locModel = LocalizationModel.instance;
		
		locModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		title.Text = locModel.GetLocalizedString("FRIENDLY_MATCH_INFO_TITLE");
		locModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
		description.Text = locModel.GetLocalizedString("FRIENDLY_MATCH_INFO_TEXT");
		locModel.SetFont(fullText, LocalizationModel.GHFont.ConsolasBlue);
		fullText.Text = locModel.GetLocalizedString("FULL");
	}
}
