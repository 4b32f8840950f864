// Monster shop (issue #10): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class MonsterShop
	{
		/// <summary>A slot for each row of the monster data (Documents/MonsterInfo) in the shop, a few in the hatch panel.</summary>
		const int SHOP_SLOTS = 11, HATCH_SLOTS = 3;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/MonsterShopButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<MonsterShopButton>(); });
			Engine.RegisterPrefab("Prefabs/MonsterUpgradeButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/MonsterInstantButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/MonsterHatchPanel", root => {
				MonsterHatchPanel panel = root.AddComponent<MonsterHatchPanel>();
				panel.monsterButtonPositions = Slots(root.transform, HATCH_SLOTS);
				panel.monsterButtonPrefab = Resources.Load("Prefabs/MonsterShopButton") as GameObject;
			});
			Engine.RegisterPrefab("Prefabs/MonsterUpgradePanel", root => {
				MonsterUpgradePanelScript panel = root.AddComponent<MonsterUpgradePanelScript>();
				panel.upgradeButtonPrefab = Resources.Load("Prefabs/MonsterUpgradeButton") as GameObject;
				panel.instantButtonPrefab = Resources.Load("Prefabs/MonsterInstantButton") as GameObject;
			});
		}

		public static void Wire(MonsterShopBuilding building)
		{
			building.upgradeable = true;
			MonsterShopPanel panel = (MonsterShopPanel)building.townPanel;
			panel.monsterTimer = Scenes.Part<UpgradeTimer>(panel.transform, "monsterTimer");
			panel.monsterButtonGOs = Scenes.Child(panel.transform, "monsterButtonGOs");
			panel.monsterButtonPositions = Slots(panel.monsterButtonGOs.transform, SHOP_SLOTS);
			panel.monsterButtonPrefab = Resources.Load("Prefabs/MonsterShopButton") as GameObject;
			panel.infoButtons = Scenes.Child(panel.transform, "infoButtons");
			panel.infoButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "infoButton");
			panel.selectButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "selectButton");
			panel.upgradeButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "upgradeButton");
			panel.infoButtons.SetActive(false);
		}

		static Transform[] Slots(Transform parent, int count)
		{
			Transform[] slots = new Transform[count];
			for (int i = 0; i < count; i++) slots[i] = Scenes.Child(parent, "monsterSlot" + (i + 1)).transform;
			return slots;
		}
	}
}
