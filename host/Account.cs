// The account, options and service parts of the scene and prefab table: the arrays and rows the editor set on the
// account and options panels, the language of each flag button, the free diamonds panel, and the HUD's replay and
// feedback buttons.
using UnityEngine;

namespace Host
{
	public static class Account
	{
		// The avatar sprites PlayerAvatar1..PlayerAvatar12.
		const int AVATAR_COUNT = 12;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/ChangeAvatarPanel", root => {
				ChangeAvatarPanelScript panel = root.AddComponent<ChangeAvatarPanelScript>();
				panel.avatars = new tk2dButton[AVATAR_COUNT];
				for (int i = 0; i < AVATAR_COUNT; i++) {
					panel.avatars[i] = Scenes.Part<tk2dButton>(root.transform, "avatar" + (i + 1));
				}
			});
			Engine.RegisterPrefab("Prefabs/OptionsPrefab", root => {
				OptionsPanelScript panel = root.AddComponent<OptionsPanelScript>();
				// Each flag names its language; a flag of a language the game has no strings for shows English.
				foreach (tk2dButton flag in new[] { panel.flagUSAButton, panel.flagChinaButton, panel.flagHongKongButton, panel.flagFranceButton,
					panel.flagJapanButton, panel.flagKoreaButton, panel.flagSpainButton, panel.flagGermanyButton, panel.flagSwedenButton,
					panel.flagTurkeyButton, panel.flagRussiaButton, panel.flagDutchButton, panel.flagItalyButton, panel.flagNorwayButton,
					panel.flagDenmarkButton, panel.flagPortugalButton }) {
					flag.transform.SetParent(panel.languagePanel.transform, false);
					flag.gameObject.AddComponent<EnumLanguage>();
				}
				panel.flagDutchButton.GetComponent<EnumLanguage>().language = Language.Dutch;
				panel.flagRussiaButton.GetComponent<EnumLanguage>().language = Language.Russian;
				panel.flagChinaButton.GetComponent<EnumLanguage>().language = Language.ChineseSimp;
			});
			Engine.RegisterPrefab("Prefabs/FreeDiamondsPanel", root => {
				FreeDiamondsPanelScript panel = root.AddComponent<FreeDiamondsPanelScript>();
				// Each offer is a row of its own, shown or hidden as a whole.
				Row(root, "offerRow", panel.offerButton, panel.offerLabel, panel.offerText);
				Row(root, "twitterRow", panel.twitterButton, panel.twitterLabel, panel.twitterText);
				Row(root, "facebookRow", panel.facebookButton, panel.facebookLabel, panel.facebookText);
			});
		}

		/// <summary>The replay button is a button itself; the feedback button sits in a container that slides out.</summary>
		public static void BuildHUD(Transform hud)
		{
			hud.Find("ReplayButton").gameObject.AddComponent<tk2dButton>();
			hud.Find("FeedbackButton").SetParent(Scenes.Child(hud, "FeedbackButtonContainer").transform, false);
		}

		static void Row(GameObject panel, string name, params Component[] parts)
		{
			Transform row = Scenes.Child(panel.transform, name).transform;
			foreach (Component part in parts) part.transform.SetParent(row, false);
		}
	}
}
