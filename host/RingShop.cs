// Ring shop (issue #11): the building's panel parts and the prefabs it loads, as the editor would have set them.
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
		}
	}
}
