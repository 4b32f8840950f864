// Weapon shop (issue #9): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class WeaponShop
	{
		public static void Register()
		{
		}

		public static void Wire(WeaponShopBuilding building)
		{
		}
	}
}
