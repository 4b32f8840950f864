using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts in the current language, and the fonts they are shown in. Texts are read from
/// Resources/Strings/[Language].txt, one "KEY[tab]text" a line ("\n" in a text is a line break).
/// A language without a file of its own, and a key its file lacks, read English; a key with no
/// text at all gives back the key itself, so it shows on screen.
/// </summary>
public class LocalizationModel : MonoBehaviour
{
	public static LocalizationModel instance;

	/// <summary>
	/// The game's fonts. Each colour is a font material of its own; Cooper is the digits font.
	/// </summary>
	public enum GHFont
	{
		BayformanceShadow,
		BayformanceBlue,
		BayformanceGrey,
		BayformanceRed,
		Consolas,
		ConsolasBlue,
		ConsolasGrey,
		ConsolasRed,
		ConsolasWhiteOutline,
		Cooper
	}

	public delegate void LanguageChangedDelegate();
	/// <summary>Called after the language changes, so open screens relabel themselves.</summary>
	public static LanguageChangedDelegate languageChangedDelegate;

	public Language currentLanguage { get; private set; }

	private const string STRINGS_PATH = "Strings/";
	private const string FONTS_PATH = "Fonts/";

	// Character sizes of the font families, as the labels use them in English.
	private const float BAYFORMANCE_SIZE = 1f;
	private const float CONSOLAS_SIZE = 0.65f;
	private const float COOPER_SIZE = 0.75f;

	// Where words run longer than in English (Dutch, Russian), these labels shrink to fit.
	private const float BUTTON_SCALE = 0.85f;
	private const float LABEL_SCALE = 0.9f;
	// Item descriptions longer than this shrink in any language.
	private const int LONG_DESCRIPTION_LENGTH = 80;
	private const float DESCRIPTION_SCALE = 0.85f;

	private Dictionary<string, string> englishStrings;
	private Dictionary<string, string> languageStrings;

	void Awake()
	{
		instance = this;
		englishStrings = LoadStrings(Language.English);
		languageStrings = englishStrings;
		currentLanguage = Language.English;
	}

	#region Language

	/// <summary>The device's language when the game offers it, else English.</summary>
	public Language GetDefaultLanguage()
	{
		switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "nl": return Language.Dutch;
			case "ru": return Language.Russian;
			case "zh": return Language.ChineseSimp;
			default: return Language.English;
		}
	}

	/// <summary>
	/// Reads the language's texts and tells the listeners to relabel. The player's options read
	/// their language from currentLanguage.
	/// </summary>
	public void SetLanguage(Language iLanguage)
	{
		currentLanguage = iLanguage;
		languageStrings = LoadStrings(iLanguage);
		if (languageStrings == null)
		{
			languageStrings = englishStrings;
		}

		if (languageChangedDelegate != null)
		{
			languageChangedDelegate();
		}
	}

	/// <summary>The language's texts by key, or null when it has no strings file.</summary>
	private Dictionary<string, string> LoadStrings(Language iLanguage)
	{
		TextAsset file = Resources.Load<TextAsset>(STRINGS_PATH + iLanguage.ToString());
		if (file == null) return null;

		Dictionary<string, string> strings = new Dictionary<string, string>();
		foreach (string line in file.text.Split('\n'))
		{
			int tab = line.IndexOf('\t');
			if (tab <= 0) continue;
			strings[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		return strings;
	}

	#endregion

	#region Strings

	public string GetLocalizedString(string iKey)
	{
		if (iKey == null) return null;

		string text;
		if (languageStrings.TryGetValue(iKey, out text)) return text;
		if (englishStrings.TryGetValue(iKey, out text)) return text;
		return iKey;
	}

	public string GetItemName(WeaponID iWeaponID)
	{
		return GetLocalizedString("WEAPON_TITLE_" + iWeaponID.ToString());
	}

	public string GetItemName(MonsterID iMonsterID)
	{
		return GetLocalizedString("MONSTER_TITLE_" + iMonsterID.ToString());
	}

	public string GetItemName(AcademyType iAcademyType)
	{
		return GetLocalizedString("ACADEMY_TITLE_" + iAcademyType.ToString());
	}

	public string GetItemName(BuildingID iBuildingID)
	{
		return GetLocalizedString("BUILDING_TITLE_" + iBuildingID.ToString());
	}

	public string GetItemName(RingStatType iRingStatType)
	{
		return GetLocalizedString("RING_STAT_" + iRingStatType.ToString());
	}

	/// <summary>The ring's colour and "Ring", as the ring shop titles it.</summary>
	public string GetItemName(Ring iRing)
	{
		return GetRingColorString(iRing.color) + " " + GetLocalizedString("RING");
	}

	public static string GetRingColorString(GemColor iColor)
	{
		return instance.GetLocalizedString("RING_" + iColor.ToString());
	}

	/// <summary>"[item] upgraded to Lv.[level]!"</summary>
	public static string GetFinishedUpgradingText(string iItemName, string iLevel)
	{
		string text = instance.GetLocalizedString("FINISHED_UPGRADING");
		text = GHTool.ReplaceStringInString(text, "[XXX]", iItemName);
		return GHTool.ReplaceStringInString(text, "[YYY]", iLevel);
	}

	public static string GetFinishedWeldingRingText(Ring iRing)
	{
		string text = instance.GetLocalizedString("FINISHED_WELDING_RING");
		text = GHTool.ReplaceStringInString(text, "[XXX]", iRing.level.ToString());
		return GHTool.ReplaceStringInString(text, "[YYY]", instance.GetItemName(iRing));
	}

	public static string GetBoughtWeaponText(string iWeaponName)
	{
		return GHTool.ReplaceStringInString(instance.GetLocalizedString("BOUGHT_WEAPON"), "[XXX]", iWeaponName);
	}

	#endregion

	#region Fonts

	/// <summary>
	/// Puts the font and its character size for the current language on the text. Russian and
	/// Chinese, whose letters the game's fonts lack, use fonts of their own
	/// ("Fonts/[font]_[language]"); a text of digits only (iIsNumberText) keeps the game's font.
	/// </summary>
	public void SetFont(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, 1f);
	}

	/// <summary>Korean would need wider line spacing; no Korean is offered, so this is SetFont.</summary>
	public void SetFontKoreanLineSpacing(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, 1f);
	}

	public void SetFontAccountPanelTypes(SpriteText iText)
	{
		ApplyFont(iText, GHFont.ConsolasBlue, false, LongWordScale(LABEL_SCALE));
	}

	public void SetFontConfirmButton(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontPasswordBack(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontThiefButtons(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontThiefMapButton(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontRingSalvageButtons(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontRingShopEquip(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontOptionNotificationsButton(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontAcademyUpgradeTab(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(BUTTON_SCALE));
	}

	public void SetFontAcademyStats(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontAvatarChangeText(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontBuildingUpgradeLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontBuildingUpgradeUnlockLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontCanWeldText(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontChangeUsernameLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontEmailChangeLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontPasswordChangeLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontEnergyLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontWoodBubbleLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontMonsterEvolution(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontMonsterHarvest(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontMonsterUpgradeLabel(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontRingShopSlotsFull(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontThiefAlertDesc(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontWeaponCategory(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	public void SetFontWeaponStat(SpriteText iText, GHFont iFont, bool iIsNumberText = false)
	{
		ApplyFont(iText, iFont, iIsNumberText, LongWordScale(LABEL_SCALE));
	}

	/// <summary>The monster's description shrinks when it runs long.</summary>
	public void SetFontMonsterInfoDescription(SpriteText iText, GHFont iFont, MonsterID iMonsterID)
	{
		ApplyFont(iText, iFont, false, DescriptionScale(GetLocalizedString("MONSTER_DESCRIPTION_" + iMonsterID.ToString())));
	}

	/// <summary>The weapon's description shrinks when it runs long.</summary>
	public void SetFontWeaponInfoDescription(SpriteText iText, GHFont iFont, WeaponID iWeaponID)
	{
		ApplyFont(iText, iFont, false, DescriptionScale(GetLocalizedString("WEAPON_DESCRIPTION_" + iWeaponID.ToString())));
	}

	private float LongWordScale(float iScale)
	{
		return (currentLanguage == Language.Dutch || currentLanguage == Language.Russian) ? iScale : 1f;
	}

	private float DescriptionScale(string iDescription)
	{
		return iDescription.Length > LONG_DESCRIPTION_LENGTH ? DESCRIPTION_SCALE : 1f;
	}

	private void ApplyFont(SpriteText iText, GHFont iFont, bool iIsNumberText, float iScale)
	{
		string fontName = iFont.ToString();
		float size = GetFontSize(iFont);
		if (!iIsNumberText)
		{
			if (currentLanguage == Language.Russian || currentLanguage == Language.ChineseSimp)
			{
				fontName += "_" + currentLanguage.ToString();
			}
			size *= iScale;
		}

		iText.SetFont(Resources.Load<TextAsset>(FONTS_PATH + fontName), Resources.Load<Material>(FONTS_PATH + fontName));
		iText.SetCharacterSize(size);
	}

	private float GetFontSize(GHFont iFont)
	{
		switch (iFont)
		{
			case GHFont.Cooper:
				return COOPER_SIZE;
			case GHFont.Consolas:
			case GHFont.ConsolasBlue:
			case GHFont.ConsolasGrey:
			case GHFont.ConsolasRed:
			case GHFont.ConsolasWhiteOutline:
				return CONSOLAS_SIZE;
			default:
				return BAYFORMANCE_SIZE;
		}
	}

	#endregion
}
