/*
 * Fills an alert panel with one academy's current stat, ring bonus, level and icon, and sets its
 * localized title, description and field labels. InitalizePanel loads the academy from
 * AcademyModel, stores its type and lays out the value row. GetRingStatBonus turns the player's
 * ring bonus into the whole-number extra shown beside the value. UpdateLanguage, an override from
 * the base panel, uses the type stored by InitalizePanel to pick its localized strings.
 */
using UnityEngine;
using LitJson;

public class AcademyInfoPanelScript : AlertPanelScript
{
	public tk2dSprite academyIcon;
	public SpriteText academyName;
	public SpriteText academyValueTitle;
	public SpriteText academyValueAmount;
	public float textOffset = 0.15f;
	public SpriteText academyValueRingBonus;
	public SpriteText academyLevel;
	public SpriteText academyLevelTitle;
	/// <summary>
	/// Set by InitalizePanel before the null check, so UpdateLanguage still has a type to localize
	/// even when the panel hides itself.
	/// </summary>
	AcademyType academyType;
	
	public void InitalizePanel(AcademyType panelAcademyType)
	{
		AcademyInfo academy = AcademyModel.instance.GetAcademyInfo(panelAcademyType);
		academyType = panelAcademyType;
		if(academy == null)
		{
			Hide();
			return;
		}
		//text stuff
		academyValueAmount.Text = academy.CurrentStat.ToString();
		// Places the bonus label just past the end of the value text. With the value at x=1, a
		// text width of 0.5 and the 0.15 offset, the bonus starts at x=1.65.
		float width = academyValueAmount.TotalWidth + textOffset;
		float spotToSpawn = academyValueAmount.gameObject.transform.localPosition.x + width;
		
		academyValueRingBonus.gameObject.transform.localPosition = new Vector3(spotToSpawn,academyValueRingBonus.gameObject.transform.localPosition.y,academyValueRingBonus.gameObject.transform.localPosition.z);
		int ringBonus = GetRingStatBonus(academy);
		if(ringBonus != 0)
			this.academyValueRingBonus.Text = " + " + ringBonus.ToString();
		else
			this.academyValueRingBonus.Text = string.Empty;
		
		academyLevel.Text = academy.Level.ToString();
		
		//sprite stuff
		if(academyIcon != null)
		{
			// The sprite name is built from the enum name, so TopSpeed looks up
			// "AcademyTopSpeedIcon".
			int spriteID = this.academyIcon.GetSpriteIdByName("Academy" + panelAcademyType.ToString() + "Icon");
			this.academyIcon.spriteId = spriteID;
		}
	}
	
	/// <summary>
	/// Acceleration, Defense and TopSpeed scale the ring bonus by the academy's current stat,
	/// StarMultiplier scales it by 100, and any other type yields 0. The int cast truncates, so a
	/// product of 2.5 is shown as 2, and a result of 0 leaves the label empty.
	/// </summary>
	private int GetRingStatBonus(AcademyInfo panelAcademyInfo)
	{
		float totalBonus = 0f;
		if(panelAcademyInfo.academyType == AcademyType.Acceleration)
		{
			totalBonus = PlayerModel.instance.GetRingBonus(RingStatType.Acceleration) * panelAcademyInfo.CurrentStat;
		}
		else if(panelAcademyInfo.academyType == AcademyType.Defense)
		{
			totalBonus = PlayerModel.instance.GetRingBonus(RingStatType.Defence) * panelAcademyInfo.CurrentStat;
		}
		else if(panelAcademyInfo.academyType == AcademyType.StarMultiplier)
		{
			totalBonus = PlayerModel.instance.GetRingBonus(RingStatType.StarCollection) * 100;
		}
		else if(panelAcademyInfo.academyType == AcademyType.TopSpeed)
		{
			totalBonus = PlayerModel.instance.GetRingBonus(RingStatType.TopSpeed) * panelAcademyInfo.CurrentStat;
		}
		return (int)totalBonus;
	}
	
	protected override void UpdateLanguage()
	{
		LocalizationModel language = LocalizationModel.instance;
		
		language.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		language.SetFont(description, LocalizationModel.GHFont.ConsolasGrey);
		language.SetFont(academyValueTitle, LocalizationModel.GHFont.ConsolasGrey);
		language.SetFont(academyLevelTitle, LocalizationModel.GHFont.ConsolasGrey);
		
		title.Text = language.GetItemName(academyType);
		description.Text = language.GetLocalizedString("ACADEMY_DESCRIPTION_" + academyType.ToString());
		academyValueTitle.Text = language.GetLocalizedString("VALUE") + ":";
		academyLevelTitle.Text = language.GetLocalizedString("LEVEL") + ":";
	}
}
