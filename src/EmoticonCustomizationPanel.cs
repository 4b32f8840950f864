using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The emoticon panel the customization building's emoticon button opens: its title and a line
/// for each emoticon pack, with the pack's emoticons, marked owned or locked as EmoticonModel's
/// unlocked packs say. Packs are not bought here.
/// </summary>
public class EmoticonCustomizationPanel : TownPanel
{
	protected override void Start()
	{
		base.Start();
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		UpdateLanguage();
	}
	
	void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
	}
	
	void UpdateLanguage()
	{
		LocalizationModel locModel = LocalizationModel.instance;
		locModel.SetFont(panelLabel, LocalizationModel.GHFont.BayformanceShadow, false);
		locModel.SetFont(panelText, LocalizationModel.GHFont.ConsolasGrey, false);
		panelLabel.Text = locModel.GetLocalizedString("EMOTICONS");
		
		// The packs in data order, each with its emoticons.
		List<int> packs = new List<int>();
		Dictionary<int, string> packEmoticons = new Dictionary<int, string>();
		foreach (Emoticon emoticon in EmoticonModel.GetAllEmoticons())
		{
			if (packs.Contains(emoticon.packID))
			{
				packEmoticons[emoticon.packID] += ", " + emoticon.emoticonID;
			}
			else
			{
				packs.Add(emoticon.packID);
				packEmoticons[emoticon.packID] = emoticon.emoticonID;
			}
		}
		
		List<string> lines = new List<string>();
		foreach (int pack in packs)
		{
			string line = locModel.GetLocalizedString(EmoticonModel.instance.IsPackUnlocked(pack) ? "EMOTICON_PACK_OWNED" : "EMOTICON_PACK_LOCKED");
			// Packs are counted from 1: the starting pack, 0, is pack 1.
			line = GHTool.ReplaceStringInString(line, "[XXX]", (pack + 1).ToString());
			lines.Add(GHTool.ReplaceStringInString(line, "[YYY]", packEmoticons[pack]));
		}
		panelText.Text = string.Join("\n", lines.ToArray());
	}
}
