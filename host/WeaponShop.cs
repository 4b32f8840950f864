// Weapon shop: the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class WeaponShop
	{
		/// <summary>The panel's weapon slots, five a category in the order of WeaponType; the shop fills them in the order of WeaponShopInfo.</summary>
		static readonly WeaponType[] categories = { WeaponType.WeakProjectile, WeaponType.StrongProjectile, WeaponType.MeleeBoost, WeaponType.Trap, WeaponType.Special };
		const int slotsPerCategory = 5;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/WeaponShopButton", root => {
				root.AddComponent<tk2dButton>();
				WeaponShopButton button = root.AddComponent<WeaponShopButton>();
				button.levelBox = Scenes.Child(root.transform, "levelBox");
				Scenes.Part<SpriteText>(button.levelBox.transform, "levelText");
				button.newIcon = Scenes.Child(root.transform, "newIcon");
				Scenes.Part<SpriteText>(button.newIcon.transform, "newText");
			});
			Engine.RegisterPrefab("Prefabs/WeaponShop/UpgradeButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/WeaponShop/InstantButton", root => { root.AddComponent<tk2dButton>(); root.AddComponent<PurchaseButtonScript>(); });
			Engine.RegisterPrefab("Prefabs/WeaponInfoPanel", root => root.AddComponent<WeaponInfoPanelScript>());
			Engine.RegisterPrefab("Prefabs/WeaponUpgradePanel", root => {
				WeaponUpgradePanelScript panel = root.AddComponent<WeaponUpgradePanelScript>();
				panel.upgradeButtonPrefab = Resources.Load("Prefabs/WeaponShop/UpgradeButton") as GameObject;
				panel.instantButtonPrefab = Resources.Load("Prefabs/WeaponShop/InstantButton") as GameObject;
			});
		}

		public static void Wire(WeaponShopBuilding building)
		{
			building.upgradeable = true;
			WeaponShopPanel panel = (WeaponShopPanel)building.townPanel;
			panel.weaponButtonPrefab = Resources.Load("Prefabs/WeaponShopButton") as GameObject;
			// The slots sit under weaponButtonGOs, named by category and place.
			panel.weaponButtonGOs = Scenes.Child(panel.transform, "weaponButtonGOs");
			panel.weaponButtonTransforms = new Transform[categories.Length * slotsPerCategory];
			for (int i = 0; i < panel.weaponButtonTransforms.Length; i++) {
				panel.weaponButtonTransforms[i] = Scenes.Child(panel.weaponButtonGOs.transform, categories[i / slotsPerCategory].ToString() + (i % slotsPerCategory + 1)).transform;
			}
			// The info, select and upgrade buttons grow out of weaponButtons, hidden until a weapon is tapped.
			panel.weaponButtons = Scenes.Child(panel.transform, "weaponButtons");
			panel.infoButton = Scenes.Part<tk2dButton>(panel.weaponButtons.transform, "infoButton");
			panel.selectButton = Scenes.Part<tk2dButton>(panel.weaponButtons.transform, "selectButton");
			panel.upgradeButton = Scenes.Part<tk2dButton>(panel.weaponButtons.transform, "upgradeButton");
			panel.upgradeButtonSprite = Scenes.Part<tk2dSprite>(panel.upgradeButton.transform, "upgradeButtonSprite");
			panel.weaponButtons.SetActive(false);
			panel.weaponTimer = Scenes.Part<UpgradeTimer>(panel.transform, "weaponTimer").gameObject;
		}
	}
}
