// Academy: the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class Academy
	{
		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/AcademyButton", root => { root.AddComponent<AcademyButton>(); root.AddComponent<tk2dButton>(); });
			Engine.RegisterPrefab("Prefabs/AcademyStatBox", root => root.AddComponent<AcademyStatBox>());
			Engine.RegisterPrefab("Prefabs/AcademyPurchaseButton", root => { root.AddComponent<PurchaseButtonScript>(); root.AddComponent<tk2dButton>(); });
			// Replaces the plain entry of Panels: the upgrade panel with its purchase button prefabs.
			Engine.RegisterPrefab("Prefabs/AcademyUpgradePanel", root => {
				AcademyUpgradePanelScript panel = root.AddComponent<AcademyUpgradePanelScript>();
				panel.upgradeButtonPrefab = Resources.Load("Prefabs/AcademyPurchaseButton") as GameObject;
				panel.instantButtonPrefab = panel.upgradeButtonPrefab;
			});
		}

		public static void Wire(AcademyBuilding building)
		{
			building.upgradeable = true;
			AcademyPanel panel = (AcademyPanel)building.townPanel;
			panel.academyTimer = Scenes.Part<UpgradeTimer>(panel.transform, "academyTimer");
			panel.academyButtonPrefab = Resources.Load("Prefabs/AcademyButton") as GameObject;
			// The stat's info and upgrade buttons sit in the popup that opens under a tapped stat.
			panel.infoButtons = Scenes.Child(panel.transform, "infoButtons");
			panel.infoButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "infoButton");
			panel.upgradeButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "upgradeButton");
			panel.upgradeButtonSprite = Scenes.Part<tk2dSprite>(panel.upgradeButton.transform, "upgradeButtonSprite");
			panel.infoButtons.SetActive(false);
		}

		/// <summary>The player stats panel's academy boxes: a slot for each stat and the box prefab.</summary>
		public static void WireStatBoxes(PlayerStatsPanel panel)
		{
			panel.academyStatBoxes = new Transform[5];
			for (int i = 0; i < panel.academyStatBoxes.Length; i++) panel.academyStatBoxes[i] = Scenes.Child(panel.transform, "academyStatBox" + i).transform;
			panel.academyStatBoxPrefab = Resources.Load("Prefabs/AcademyStatBox") as GameObject;
		}
	}
}
