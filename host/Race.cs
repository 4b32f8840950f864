// The race of the play scene (issue #14): the level map, the race's own objects, and the prefabs it loads (characters,
// stages, countdown, flag robots), as the editor would have set them.
using System;
using UnityEngine;

namespace Host
{
	public static class Race
	{
		public static void Register()
		{
			foreach (CharacterCustomization customization in Enum.GetValues(typeof(CharacterCustomization)))
				Engine.RegisterPrefab("Prefabs/Characters/" + customization + "Prefab", root => root.AddComponent<CharacterLWFSprite>());
			Engine.RegisterPrefab("Prefabs/Race/Countdown", root => root.AddComponent<CountdownLWFSprite>());
			Engine.RegisterPrefab("Prefabs/Race/WaveNumber", root => root.AddComponent<DungeonWaveNumberScript>());
			Engine.RegisterPrefab("Prefabs/Race/Flagbot", root => root.AddComponent<FlagbotLWFScript>());
		}

		public static void Build(Transform models)
		{
			RaceController raceController = Scenes.Part<RaceController>(models, "RaceController");
			raceController.countDownLWFPrefab = Resources.Load("Prefabs/Race/Countdown") as GameObject;
			raceController.waveNumberPrefab = Resources.Load("Prefabs/Race/WaveNumber") as GameObject;
			raceController.flagbotPrefab = Resources.Load("Prefabs/Race/Flagbot") as GameObject;

			GameObject map = new GameObject("Map");
			map.AddComponent<Map>();
			map.AddComponent<TouchManager>();
		}
	}
}
