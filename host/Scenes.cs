// The scene and prefab table: for each scene and prefab path the game loads, which of the game's own components sit
// on which object and which references between them the editor would have set. Not layout, not art.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("LoadingScene", () => { });
			Engine.RegisterScene("PlayScene", () => { });
		}
	}
}
