// Academy (issue #12): the building's panel parts and the prefabs it loads, as the editor would have set them.
using UnityEngine;

namespace Host
{
	public static class Academy
	{
		public static void Register()
		{
		}

		public static void Wire(AcademyBuilding building)
		{
			AcademyPanel panel = (AcademyPanel)building.townPanel;
			panel.academyTimer = Scenes.Part<UpgradeTimer>(panel.transform, "academyTimer");
		}
	}
}
