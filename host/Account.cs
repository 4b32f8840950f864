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
		static readonly string[] FLAGS = { "flagUSAButton", "flagChinaButton", "flagHongKongButton", "flagFranceButton", "flagJapanButton",
			"flagKoreaButton", "flagSpainButton", "flagGermanyButton", "flagSwedenButton", "flagTurkeyButton", "flagRussiaButton",
			"flagDutchButton", "flagItalyButton", "flagNorwayButton", "flagDenmarkButton", "flagPortugalButton" };

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/ChangeAvatarPanel", root => {
				ChangeAvatarPanelScript panel = root.AddComponent<ChangeAvatarPanelScript>();
				CreationButtons(panel);
				panel.avatars = new tk2dButton[AVATAR_COUNT];
				for (int i = 0; i < AVATAR_COUNT; i++) {
					panel.avatars[i] = Scenes.Part<tk2dButton>(root.transform, "avatar" + (i + 1));
				}
				// The Facebook picture's sprite is shown and hidden, and its material takes the picture.
				panel.fbSprite = Scenes.Part<MeshRenderer>(root.transform, "fbSprite").gameObject;
			});
			Engine.RegisterPrefab("Prefabs/ChangeEmailPanel", root => CreationButtons(root.AddComponent<ChangeEmailPanelScript>()));
			Engine.RegisterPrefab("Prefabs/ChangePasswordPanel", root => CreationButtons(root.AddComponent<ChangePasswordPanelScript>()));
			Engine.RegisterPrefab("Prefabs/AccountSettingsPanel", root => {
				AccountSettingsPanelScript panel = root.AddComponent<AccountSettingsPanelScript>();
				panel.facebookSprite = Scenes.Part<MeshRenderer>(root.transform, "facebookSprite").gameObject;
				panel.realNameButton = Scenes.Part<tk2dButton>(root.transform, "realNameButton");
				panel.realNameButtonText = Scenes.Part<SpriteText>(panel.realNameButton.transform, "realNameButtonText");
			});
			// A button's label sits on the button, hidden with it.
			Engine.RegisterPrefab("Prefabs/UserLoginPanel", root => {
				UserLoginPanelScript panel = root.AddComponent<UserLoginPanelScript>();
				panel.facebookButton = Scenes.Part<tk2dButton>(root.transform, "facebookButton");
				panel.facebookButtonText = Scenes.Part<SpriteText>(panel.facebookButton.transform, "facebookButtonText");
				panel.createButton = Scenes.Part<tk2dButton>(root.transform, "createButton");
				panel.createButtonText = Scenes.Part<SpriteText>(panel.createButton.transform, "createButtonText");
			});
			Engine.RegisterPrefab("Prefabs/OptionsPrefab", root => {
				OptionsPanelScript panel = root.AddComponent<OptionsPanelScript>();
				// The flags sit in the language panel; each names its language, and one of a language the game has no
				// strings for keeps the default, English.
				panel.languagePanel = Scenes.Child(root.transform, "languagePanel");
				foreach (string flag in FLAGS) {
					tk2dButton button = Scenes.Part<tk2dButton>(panel.languagePanel.transform, flag);
					button.gameObject.AddComponent<EnumLanguage>();
					typeof(OptionsPanelScript).GetField(flag).SetValue(panel, button);
				}
				panel.flagDutchButton.GetComponent<EnumLanguage>().language = Language.Dutch;
				panel.flagRussiaButton.GetComponent<EnumLanguage>().language = Language.Russian;
				panel.flagChinaButton.GetComponent<EnumLanguage>().language = Language.ChineseSimp;
			});
			Engine.RegisterPrefab("Prefabs/FreeDiamondsPanel", root => {
				FreeDiamondsPanelScript panel = root.AddComponent<FreeDiamondsPanelScript>();
				// Each offer is a row of its own, shown or hidden as a whole.
				Transform row = Scenes.Child(root.transform, "offerRow").transform;
				panel.offerButton = Scenes.Part<tk2dButton>(row, "offerButton");
				panel.offerLabel = Scenes.Part<SpriteText>(row, "offerLabel");
				panel.offerText = Scenes.Part<SpriteText>(row, "offerText");
				row = Scenes.Child(root.transform, "twitterRow").transform;
				panel.twitterButton = Scenes.Part<tk2dButton>(row, "twitterButton");
				panel.twitterLabel = Scenes.Part<SpriteText>(row, "twitterLabel");
				panel.twitterText = Scenes.Part<SpriteText>(row, "twitterText");
				row = Scenes.Child(root.transform, "facebookRow").transform;
				panel.facebookButton = Scenes.Part<tk2dButton>(row, "facebookButton");
				panel.facebookLabel = Scenes.Part<SpriteText>(row, "facebookLabel");
				panel.facebookText = Scenes.Part<SpriteText>(row, "facebookText");
			});
		}

		/// <summary>Back and Skip belong to account creation: hidden until SetAccountCreationMode shows them, each with its label on it.</summary>
		static void CreationButtons(AlertPanelScript panel)
		{
			foreach (string name in new[] { "backButton", "skipButton" }) {
				tk2dButton button = Scenes.Part<tk2dButton>(panel.transform, name);
				panel.GetType().GetField(name).SetValue(panel, button);
				panel.GetType().GetField(name + "Text").SetValue(panel, Scenes.Part<SpriteText>(button.transform, name + "Text"));
				button.gameObject.SetActive(false);
			}
		}

		/// <summary>The replay button is a button itself; the feedback button sits in a container that slides out.</summary>
		public static void BuildHUD(Transform hud)
		{
			// The player info button's Facebook picture, as on the panels.
			Transform playerInfo = hud.Find("PlayerInfoButton");
			playerInfo.GetComponent<PlayerInfoButtonScript>().facebookSprite = Scenes.Part<MeshRenderer>(playerInfo, "facebookSprite").gameObject;
			hud.Find("ReplayButton").gameObject.AddComponent<tk2dButton>();
			hud.Find("FeedbackButton").SetParent(Scenes.Child(hud, "FeedbackButtonContainer").transform, false);
		}
	}
}
