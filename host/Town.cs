// The town of the play scene: TownManager and each building with its panel, bubble, timer and the references the
// editor would have set between them.
using UnityEngine;

namespace Host
{
	public static class Town
	{
		/// <summary>The achievements the server stand-in reports (README names them).</summary>
		const int ACHIEVEMENTS = 5;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/TownCharacter", root => root.AddComponent<TownCharacter>());
			Engine.RegisterPrefab("Prefabs/FlyingResourceIcon", root => FlyingIcon(root, CurrencyType.Gold));
			Engine.RegisterPrefab("Prefabs/HUD/FlyingEnergyPackPrefab", root => FlyingIcon(root, CurrencyType.Energy));
			Engine.RegisterPrefab("Prefabs/PurchaseButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/BuildingUpgradePanel", root => {
				BuildingUpgradePanelScript panel = root.AddComponent<BuildingUpgradePanelScript>();
				panel.upgradeButtonPrefab = Resources.Load("Prefabs/PurchaseButton") as GameObject;
				panel.instantButtonPrefab = Resources.Load("Prefabs/PurchaseButton") as GameObject;
			});
			// The achievement building's panel: its title, close button and a bar for each achievement the server reports.
			Engine.RegisterPrefab("Prefabs/AchievementsPanel", root => {
				TownPanel panel = root.AddComponent<TownPanel>();
				panel.panelLabel = Scenes.Part<SpriteText>(root.transform, "panelLabel");
				panel.panelLabel.Text = LocalizationModel.instance.GetLocalizedString("BUILDING_TITLE_Achievement");
				for (int i = 0; i < ACHIEVEMENTS; i++) Scenes.Part<AchievementBar>(root.transform, "achievementBar" + (i + 1));
			});
		}

		public static void Build(Transform hud)
		{
			GameObject town = new GameObject("Town");
			TownManager townManager = town.AddComponent<TownManager>();
			townManager.goldVaultBuilding = Building<GoldVaultBuilding, TownPanel>(town.transform, "GoldVault", BuildingID.GoldVault, hud);
			townManager.goldVaultBuilding.collectResourceScript = Collector(townManager.goldVaultBuilding.transform);
			townManager.goldVaultBuilding.upgradeable = true;
			townManager.academyBuilding = Building<AcademyBuilding, AcademyPanel>(town.transform, "Academy", BuildingID.Academy, hud);
			Academy.Wire(townManager.academyBuilding);
			townManager.monsterShopBuilding = Building<MonsterShopBuilding, MonsterShopPanel>(town.transform, "MonsterShop", BuildingID.MonsterShop, hud);
			townManager.monsterShopBuilding.collectResourceScript = Collector(townManager.monsterShopBuilding.transform);
			MonsterShop.Wire(townManager.monsterShopBuilding);
			townManager.ringShopBuilding = Building<RingShopBuilding, RingShopPanel>(town.transform, "RingShop", BuildingID.RingShop, hud);
			RingShop.Wire(townManager.ringShopBuilding);
			WeaponShop.Wire(Building<WeaponShopBuilding, WeaponShopPanel>(town.transform, "WeaponShop", BuildingID.WeaponShop, hud));
			PlayerCustomizationBuilding customization = Building<PlayerCustomizationBuilding, PlayerCustomizationPanel>(town.transform, "PlayerCustomization", BuildingID.PlayerCustomization, hud);
			customization.statPanel = OffScreen(Scenes.Part<PlayerStatsPanel>(hud, "PlayerStatsPanel"));
			Academy.WireStatBoxes((PlayerStatsPanel)customization.statPanel);
			customization.playerRingsPanel = (RingShopPanel)townManager.ringShopBuilding.townPanel;
			Customization.Wire(customization);
			Building<AchievementBuilding, TownPanel>(town.transform, "Achievement", BuildingID.Achievement, hud);
			Scenes.Part<WalkingCharacters>(town.transform, "WalkingCharacters").townCharacterPrefab = Resources.Load("Prefabs/TownCharacter") as GameObject;
		}

		/// <summary>A building with its panel (on the HUD), bubble, timer and buttons.</summary>
		public static B Building<B, P>(Transform town, string name, BuildingID id, Transform hud) where B : TownBuilding where P : TownPanel
		{
			B building = Scenes.Part<B>(town, name + "Building");
			building.buildingID = id;
			building.townPanel = OffScreen(Scenes.Part<P>(hud, name + "Panel"));
			building.bubble = Scenes.Part<FloatingBubbleScript>(building.transform, "bubble");
			building.buildingTimer = Scenes.Part<UpgradeTimer>(building.transform, "buildingTimer").gameObject;
			// The info, upgrade and enter buttons grow out of buttons, hidden until the building is tapped.
			building.buttons = Scenes.Child(building.transform, "buttons");
			building.infoButton = Scenes.Part<tk2dButton>(building.buttons.transform, "infoButton");
			building.upgradeButton = Scenes.Part<tk2dButton>(building.buttons.transform, "upgradeButton");
			building.enterButton = Scenes.Part<tk2dButton>(building.buttons.transform, "enterButton");
			building.buttons.SetActive(false);
			GameObject sprite = Scenes.Child(building.transform, "buildingSprite");
			sprite.AddComponent<MeshRenderer>();
			sprite.AddComponent<UpgradeBuildingScript>().child = new UpgradeBuildingScript[0];
			building.buildingSprites = new GameObject[] { sprite };
			return building;
		}

		/// <summary>An icon that flies to its bar: a sprite on a body without gravity, with a trigger.</summary>
		static void FlyingIcon(GameObject root, CurrencyType type)
		{
			root.AddComponent<tk2dSprite>();
			root.AddComponent<Rigidbody>().useGravity = false;
			root.AddComponent<SphereCollider>().isTrigger = true;
			root.AddComponent<FlyingResourceIconScript>().ResourceType = type;
		}

		/// <summary>A town panel waits where its Show takes it from: off screen.</summary>
		static P OffScreen<P>(P panel) where P : TownPanel
		{
			panel.transform.localPosition = panel.panelPositionOffscreen;
			return panel;
		}

		static CollectResourceScript Collector(Transform building)
		{
			CollectResourceScript collect = Scenes.Part<CollectResourceScript>(building, "collectResource");
			collect.FlyingIconPrefab = Resources.Load("Prefabs/FlyingResourceIcon") as GameObject;
			return collect;
		}
	}
}
