// Customization, player stats and the player's icon (issue #13): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class Customization
	{
		public static void Register()
		{
		}

		public static void Wire(PlayerCustomizationBuilding building)
		{
		}
	}
}
