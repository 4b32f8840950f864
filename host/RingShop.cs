// Ring shop: the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class RingShop
	{
		/// <summary>Ring slots of the panel: as many as the shop's highest level gives (the RingShop row of BuildingInfo).</summary>
		public const int RingSlots = 5;

		public static void Register()
		{
			Engine.RegisterPrefab("Prefabs/RingShop/RingPanelButton", root => {
				RingPanelButton button = root.AddComponent<RingPanelButton>();
				button.glowstoneTimer = Scenes.Part<UpgradeTimer>(root.transform, "glowstoneTimer");
			});
			Engine.RegisterPrefab("Prefabs/RingShop/RingShopGemButton", root => root.AddComponent<RingShopGemButton>());
			Engine.RegisterPrefab("Prefabs/RingShop/RingStatContainer", root => {
				root.AddComponent<UIListItemContainer>();
				root.AddComponent<RingStatContainer>();
			});
			Engine.RegisterPrefab("Prefabs/RingShop/SpeedUpButton", root => {
				root.AddComponent<tk2dButton>();
				root.AddComponent<PurchaseButtonScript>();
			});
		}

		public static void Wire(RingShopBuilding building)
		{
			building.upgradeable = true;
			RingShopPanel panel = (RingShopPanel)building.townPanel;
			panel.weldingTimer = Scenes.Part<UpgradeTimer>(panel.transform, "weldingTimer");
			panel.glowstoneTimer = Scenes.Part<UpgradeTimer>(panel.transform, "glowstoneTimer");
			panel.ringFurnace = Scenes.Part<RingPanelFurnace>(panel.transform, "ringFurnace");
			panel.ringButtonSlots = new GameObject[RingSlots];
			for (int i = 0; i < RingSlots; i++) {
				panel.ringButtonSlots[i] = Scenes.Child(panel.transform, "ringSlot" + (i + 1));
			}
			panel.ringButtonPrefab = Resources.Load("Prefabs/RingShop/RingPanelButton") as GameObject;
			// One place for each gem kind, in the order RingShopModel.GetAllGemTypes gives them (colour, then level).
			GemColor[] colors = (GemColor[])System.Enum.GetValues(typeof(GemColor));
			panel.gemButtonPositions = new Transform[colors.Length * RingShopModel.maxGemLevel];
			for (int i = 0; i < panel.gemButtonPositions.Length; i++) {
				panel.gemButtonPositions[i] = Scenes.Child(panel.transform, "gem" + colors[i / RingShopModel.maxGemLevel] + (i % RingShopModel.maxGemLevel + 1)).transform;
			}
			panel.gemButtonPrefab = Resources.Load("Prefabs/RingShop/RingShopGemButton") as GameObject;
			panel.ringStatContainerPrefab = Resources.Load("Prefabs/RingShop/RingStatContainer") as GameObject;
			panel.speedUpButtonPrefab = Resources.Load("Prefabs/RingShop/SpeedUpButton") as GameObject;
			// A selected ring's parts sit in ringInfoBox: the welding ring's box (its texts, timer and speed-up button) or
			// the player's ring's box (salvage); the glowstone offer has its own box.
			panel.ringInfoBox = Scenes.Child(panel.transform, "ringInfoBox");
			Transform info = panel.ringInfoBox.transform;
			panel.selectedRingTitle = Scenes.Part<SpriteText>(info, "selectedRingTitle");
			panel.weldingRingBox = Scenes.Child(info, "weldingRingBox");
			Transform welding = panel.weldingRingBox.transform;
			panel.weldingText = Scenes.Part<SpriteText>(welding, "weldingText");
			panel.weldingInfoText = Scenes.Part<SpriteText>(welding, "weldingInfoText");
			panel.speedUpButtonTransform = Scenes.Child(welding, "speedUpButtonTransform").transform;
			panel.weldingTimer.transform.SetParent(welding, false);
			panel.playerRingBox = Scenes.Child(info, "playerRingBox");
			panel.salvageButton = Scenes.Part<tk2dButton>(panel.playerRingBox.transform, "salvageButton");
			panel.salvageButtonText = Scenes.Part<SpriteText>(panel.salvageButton.transform, "salvageButtonText");
			panel.slotsFullInfoText = Scenes.Part<SpriteText>(panel.playerRingBox.transform, "slotsFullInfoText");
			panel.glowstoneBox = Scenes.Child(panel.transform, "glowstoneBox");
			panel.glowstoneTimer.transform.SetParent(panel.glowstoneBox.transform, false);
			panel.glowStoneButton = Scenes.Part<tk2dButton>(panel.glowstoneBox.transform, "glowStoneButton");
			panel.glowStoneText = Scenes.Part<SpriteText>(panel.glowstoneBox.transform, "glowStoneText");
		}
	}
}
