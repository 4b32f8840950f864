// Monster shop: the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds the monster shop's prefabs and wires the monster shop building's panel to named parts
	/// of the scene. Register adds a builder for each prefab path: the shop button, the upgrade and
	/// instant purchase buttons, the hatch panel with its three slots, and the upgrade panel with
	/// its evolve offer. The hatch and upgrade panels load their button prefabs by the paths
	/// Register names. Wire makes the building upgradeable and fills its panel's timer, eleven
	/// slots, button prefab and info popup, which starts hidden. Slots and Resource are the shared
	/// helpers that fetch children by name.
	/// </summary>
	public static class MonsterShop
	{
		/// <summary>A slot for each row of the monster data (Documents/MonsterInfo) in the shop, a few in the hatch panel.</summary>
		const int SHOP_SLOTS = 11, HATCH_SLOTS = 3;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/MonsterShopButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<MonsterShopButton>(); });
			// The upgrade and instant buttons are built alike, but each keeps its own path, and
			// the upgrade panel loads each one by that path.
			Engine.RegisterPrefab("Prefabs/MonsterUpgradeButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/MonsterInstantButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/MonsterHatchPanel", root => {
				MonsterHatchPanel panel = root.AddComponent<MonsterHatchPanel>();
				// The hatch panel's slots sit directly under its root, while the shop's slots sit
				// under monsterButtonGOs.
				panel.monsterButtonPositions = Slots(root.transform, HATCH_SLOTS);
				panel.monsterButtonPrefab = Resources.Load("Prefabs/MonsterShopButton") as GameObject;
			});
			Engine.RegisterPrefab("Prefabs/MonsterUpgradePanel", root => {
				MonsterUpgradePanelScript panel = root.AddComponent<MonsterUpgradePanelScript>();
				// The evolve offer shows as a whole: its button, badge, cost and a gem icon and count for each gem it costs.
				panel.evolveObjects = Scenes.Child(root.transform, "evolveObjects");
				Transform evolve = panel.evolveObjects.transform;
				panel.evolveButton = Scenes.Part<tk2dButton>(evolve, "evolveButton");
				panel.evolveButtonText = Scenes.Part<SpriteText>(panel.evolveButton.transform, "evolveButtonText");
				panel.evolveIcon = Scenes.Part<tk2dSprite>(evolve, "evolveIcon");
				panel.costText = Scenes.Part<SpriteText>(evolve, "costText");
				// Each of the three gem places is built by Resource with an icon and a count.
				panel.resource1 = Resource(evolve, "resource1");
				panel.resource2 = Resource(evolve, "resource2");
				panel.resource3 = Resource(evolve, "resource3");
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
			// These are eleven slots, monsterSlot1 to monsterSlot11, all under monsterButtonGOs.
			panel.monsterButtonPositions = Slots(panel.monsterButtonGOs.transform, SHOP_SLOTS);
			panel.monsterButtonPrefab = Resources.Load("Prefabs/MonsterShopButton") as GameObject;
			panel.infoButtons = Scenes.Child(panel.transform, "infoButtons");
			panel.infoButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "infoButton");
			panel.selectButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "selectButton");
			panel.upgradeButton = Scenes.Part<tk2dButton>(panel.infoButtons.transform, "upgradeButton");
			// The popup is hidden only after its three buttons are fetched, so it starts closed.
			panel.infoButtons.SetActive(false);
		}

		/// <summary>
		/// Makes the named child with a gemIcon sprite and a gemCount text. It returns only the
		/// child, so the panel keeps the whole group and neither part is stored.
		/// </summary>
		static GameObject Resource(Transform parent, string name)
		{
			GameObject resource = Scenes.Child(parent, name);
			Scenes.Part<tk2dSprite>(resource.transform, "gemIcon");
			Scenes.Part<SpriteText>(resource.transform, "gemCount");
			return resource;
		}

		/// <summary>
		/// Slot names count from 1: with a count of 3, slots[0] is monsterSlot1 and slots[2] is
		/// monsterSlot3.
		/// </summary>
		static Transform[] Slots(Transform parent, int count)
		{
			Transform[] slots = new Transform[count];
			for (int i = 0; i < count; i++) slots[i] = Scenes.Child(parent, "monsterSlot" + (i + 1)).transform;
			return slots;
		}
	}
}
