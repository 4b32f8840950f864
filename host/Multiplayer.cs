// Multiplayer races, thief races and the league: the multiplayer interface on the map (public race,
// friendly match, back), the bandits notice of the HUD, and the thief prefabs the map loads (the alert, the marker
// above a thief's stage), as the editor would have set them. The rooms (PhotonController, RoomController, Lobby) are
// the race's (host/Race.cs).
using UnityEngine;

namespace Host
{
	public static class Multiplayer
	{
		public static void Build(Transform hud)
		{
			Engine.RegisterPrefab("Prefabs/ThiefAlertPanel", root => root.AddComponent<ThiefAlertPanelScript>());
			Engine.RegisterPrefab("Prefabs/ThiefMarkerPrefab", root => root.AddComponent<ThiefMarker>());

			// On the map, so its buttons show with it. Named apart from the other panels' play and back buttons.
			MultiPlayerInterface multiPlayerInterface = Scenes.Part<MultiPlayerInterface>(GameObject.Find("Map").transform, "MultiPlayerInterface");
			multiPlayerInterface.playButton = Scenes.Part<tk2dButton>(multiPlayerInterface.transform, "publicRaceButton");
			multiPlayerInterface.friendsButton = Scenes.Part<tk2dButton>(multiPlayerInterface.transform, "friendlyMatchButton");
			multiPlayerInterface.backButton = Scenes.Part<tk2dButton>(multiPlayerInterface.transform, "multiPlayerBackButton");

			Scenes.Part<ThiefNotice>(hud, "ThiefNotice");
		}
	}
}
