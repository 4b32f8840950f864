// Ring shop (issue #11): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class RingShop
	{
		public static void Register()
		{
		}

		public static void Wire(RingShopBuilding building)
		{
			RingShopPanel panel = (RingShopPanel)building.townPanel;
			panel.weldingTimer = Scenes.Part<UpgradeTimer>(panel.transform, "weldingTimer");
			panel.glowstoneTimer = Scenes.Part<UpgradeTimer>(panel.transform, "glowstoneTimer");
			panel.ringFurnace = Scenes.Part<RingPanelFurnace>(panel.transform, "ringFurnace");
		}
	}
}
