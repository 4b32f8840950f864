/*
 * Fills the XP detail bubble with the player's level and a "current/required" XP text. The XP text
 * is shrunk as it gets longer.
 */
using UnityEngine;
public class XPDetailBubbleScript : StatDetailBubbleScript {
	
	public SpriteText title;
	public SpriteText label;
	public SpriteText xp;
	
	void Start()
	{
		LocalizationModel.instance.SetFont(title, LocalizationModel.GHFont.BayformanceBlue);
		LocalizationModel.instance.SetFont(label, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFont(xp, LocalizationModel.GHFont.Cooper, true);

		GHTool.SizeTextToMaxWidth(title, LocalizationModel.instance.GetLocalizedString("LEVEL")+" "+PlayerModel.instance.playerLevel, 6f);
		label.Text=LocalizationModel.instance.GetLocalizedString("XP")+" :";
		xp.Text=PlayerModel.instance.currentXP + "/" + PlayerModel.instance.currentLevelXPRequired;
		// Character size by text length: 10 or more gives 0.5, 9 gives 0.55, 8 gives 0.6, 7 gives
		// 0.7, and shorter gives 0.75. Example: "1234/5678" has 9 characters, so it gets 0.55.
		if (xp.Text.Length >= 10)
		{
			xp.SetCharacterSize(0.5f);
		}
		else if (xp.Text.Length >= 9)
		{
			xp.SetCharacterSize(0.55f);
		}
		else if (xp.Text.Length == 8)
		{
			xp.SetCharacterSize(.6f);
		}
		else if (xp.Text.Length == 7)
		{
			xp.SetCharacterSize(.7f);
		}
		else if (xp.Text.Length <= 7)
		{
			xp.SetCharacterSize(.75f);
		}
	}
}
