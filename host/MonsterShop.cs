// Monster shop (issue #10): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class MonsterShop
	{
		public static void Register()
		{
		}

		public static void Wire(MonsterShopBuilding building)
		{
			MonsterShopPanel panel = (MonsterShopPanel)building.townPanel;
			panel.monsterTimer = Scenes.Part<UpgradeTimer>(panel.transform, "monsterTimer");
		}
	}
}
