// The panel prefabs of the scene and prefab table: for each prefab path that PanelModel, TutorialModel and the
// panels' callers load, the game's panel class on the prefab's root. The class's own fields (title, buttons, texts)
// are the engine's blank placeholders, as for any prefab.
using System;
using UnityEngine;

namespace Host
{
	public static class Panels
	{
		static readonly object[,] table = {
			{ "Prefabs/AlertPanel", typeof(AlertPanelScript) },
			{ "Prefabs/ConfirmationPanel", typeof(AlertPanelScript) },
			{ "Prefabs/DisconnectedPanel", typeof(AlertPanelScript) },
			{ "Prefabs/DarkScreenPanelPrefab", typeof(PanelScript) },
			{ "Prefabs/BetaLanguagePanel", typeof(BetaLanguagePanelScript) },
			{ "Prefabs/TutorialScreen", typeof(TutorialScreenScript) },

			// #6 start-up
			{ "Prefabs/StartingCharacterPanel", typeof(StartingCharacterPanel) },
			{ "Prefabs/UserLoginPanel", typeof(UserLoginPanelScript) },
			{ "Prefabs/TempAccountPanel", typeof(TempAccountPanelScript) },
			// #7 account and options
			{ "Prefabs/AccountSettingsPanel", typeof(AccountSettingsPanelScript) },
			{ "Prefabs/ChangeUsernamePanel", typeof(ChangeUsernamePanelScript) },
			{ "Prefabs/OptionsPrefab", typeof(OptionsPanelScript) },
			// #8 town
			{ "Prefabs/EnergyPackEarnedPanel", typeof(EnergyPackEarnedPanelScript) },
			// #10 monster shop
			{ "Prefabs/MonsterInfoPanel", typeof(MonsterInfoPanelScript) },
			{ "Prefabs/MonsterUpgradePanel", typeof(MonsterUpgradePanelScript) },
			{ "Prefabs/MonsterHatchPanel", typeof(MonsterHatchPanel) },
			// #12 academy
			{ "Prefabs/AcademyInfoPanel", typeof(AcademyInfoPanelScript) },
			// #16 thieves
			{ "Prefabs/ThiefPanel", typeof(ThiefPanelScript) },
			{ "Prefabs/ThiefEndRacePanel", typeof(ThiefEndRacePanelScript) },
		};

		public static void Register()
		{
			for (int i = 0; i < table.GetLength(0); i++) {
				Type panelClass = (Type)table[i, 1];
				Engine.RegisterPrefab((string)table[i, 0], root => root.AddComponent(panelClass));
			}
		}
	}
}
