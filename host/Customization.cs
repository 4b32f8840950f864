// Customization, player stats and the player's icon: the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class Customization
	{
		/// <summary>Character places of the customization panel: one for each character it lists (Natasha's is the eleventh).</summary>
		public const int CharacterSlots = 11;
		/// <summary>Costume places: three for each character (the panel's numButtonsView).</summary>
		public const int CustomizationSlots = 3;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/Customization/CharacterShopButton", root => {
				root.AddComponent<tk2dButton>();
				root.AddComponent<CharacterShopButton>();
			});
			Engine.RegisterPrefab("Prefabs/Customization/CustomizationShopButton", root => {
				root.AddComponent<tk2dButton>();
				CustomizationShopButton button = root.AddComponent<CustomizationShopButton>();
				// The price shows in its box, which a bought costume hides.
				button.priceBox = Scenes.Child(root.transform, "priceBox");
				button.priceText = Scenes.Part<SpriteText>(button.priceBox.transform, "priceText");
			});
			Engine.RegisterPrefab("Prefabs/PlayerStats/WeaponStatBox", root => root.AddComponent<WeaponStatBox>());
			Engine.RegisterPrefab("Prefabs/PlayerStats/AcademyStatBox", root => root.AddComponent<AcademyStatBox>());
			// The emoticon customization panel the building's emoticon button opens (PanelModel.CreateEmoticonCustomizationPanel).
			Engine.RegisterPrefab("Prefabs/EmoticonCustomizationPanel", root => root.AddComponent<EmoticonCustomizationPanel>());
		}

		public static void Wire(PlayerCustomizationBuilding building)
		{
			PlayerCustomizationPanel panel = (PlayerCustomizationPanel)building.townPanel;
			panel.characterButtonPositions = new Transform[CharacterSlots];
			for (int i = 0; i < CharacterSlots; i++) {
				panel.characterButtonPositions[i] = Scenes.Child(panel.transform, "character" + (i + 1)).transform;
			}
			panel.customizationButtonPositions = new Transform[CustomizationSlots];
			for (int i = 0; i < CustomizationSlots; i++) {
				panel.customizationButtonPositions[i] = Scenes.Child(panel.transform, "customization" + (i + 1)).transform;
			}
			panel.characterButtonPrefab = Resources.Load("Prefabs/Customization/CharacterShopButton") as GameObject;
			panel.customizationButtonPrefab = Resources.Load("Prefabs/Customization/CustomizationShopButton") as GameObject;
			// The emoticon button grows out of the building's buttons with the others.
			building.emoticonButton = Scenes.Part<tk2dButton>(building.buttons.transform, "emoticonButton");

			PlayerStatsPanel stats = (PlayerStatsPanel)building.statPanel;
			stats.ringButtonSlots = new GameObject[RingShop.RingSlots];
			for (int i = 0; i < RingShop.RingSlots; i++) {
				stats.ringButtonSlots[i] = Scenes.Child(stats.transform, "ringSlot" + (i + 1));
			}
			stats.ringButtonPrefab = Resources.Load("Prefabs/RingShop/RingPanelButton") as GameObject;
			// A box for each weapon type the panel lists (WeakProjectile to Special) and each academy stat it lists.
			WeaponType[] weapons = { WeaponType.WeakProjectile, WeaponType.StrongProjectile, WeaponType.MeleeBoost, WeaponType.Trap, WeaponType.Special };
			stats.weaponStatBoxes = new Transform[weapons.Length];
			for (int i = 0; i < weapons.Length; i++) {
				stats.weaponStatBoxes[i] = Scenes.Child(stats.transform, "weapon" + weapons[i]).transform;
			}
			stats.weaponStatBoxPrefab = Resources.Load("Prefabs/PlayerStats/WeaponStatBox") as GameObject;
			AcademyType[] academy = { AcademyType.TopSpeed, AcademyType.Acceleration, AcademyType.Defense, AcademyType.StarMultiplier, AcademyType.EnergyRechargeBonus };
			stats.academyStatBoxes = new Transform[academy.Length];
			for (int i = 0; i < academy.Length; i++) {
				stats.academyStatBoxes[i] = Scenes.Child(stats.transform, "academy" + academy[i]).transform;
			}
			stats.academyStatBoxPrefab = Resources.Load("Prefabs/PlayerStats/AcademyStatBox") as GameObject;
		}
	}
}
