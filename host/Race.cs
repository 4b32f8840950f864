// The race of the play scene: the level map, the race's own objects, and the prefabs it loads (characters,
// networked racers, ragdolls, stages, podium, countdown, flag robots), as the editor would have set them.
using System;
using UnityEngine;

namespace Host
{
	public static class Race
	{
		/// <summary>The set stages of the map, as many as StageRewards has rows.</summary>
		public const int StageCount = 5;

		// The plainest working stage (editor numbers): ground from x -20 on, the finish line at 120, the podium past it.
		// The ground's top is 4 below the start line (RaceController looks for it 5 down), so the racers run under the
		// town's and the map's buttons at the origin, which share the world with the race here.
		const float FinishX = 120f, PodiumX = 150f, GroundTop = -4f;

		/// <summary>The racers' layer, which the layer matrix keeps from colliding with itself.</summary>
		public const int CharacterLayer = 8;

		public static void Register()
		{
			Physics.IgnoreLayerCollision(CharacterLayer, CharacterLayer);
			foreach (CharacterCustomization customization in Enum.GetValues(typeof(CharacterCustomization))) {
				Engine.RegisterPrefab("Prefabs/Characters/" + customization + "Prefab", root => {
					root.AddComponent<MeshRenderer>();
					root.AddComponent<CharacterLWFSprite>();
				});
				Engine.RegisterPrefab("Prefabs/Ragdolls/" + customization + "/Ragdoll", root => root.AddComponent<CharacterRagdoll>());
			}
			Mounts.Register();
			Engine.RegisterPrefab("NetworkCharacter", NetworkCharacter);
			Engine.RegisterPrefab("NetworkCharacterAI", root => { NetworkCharacter(root); root.AddComponent<CharacterAI>(); });
			Engine.RegisterPrefab("LWFSprites/Pointer/PointerPrefab", root => {
				root.AddComponent<MeshRenderer>();
				root.AddComponent<PointerScript>();
			});
			Engine.RegisterPrefab("Prefabs/CharacterSoulPrefab", root => root.AddComponent<CharacterSoul>());
			Engine.RegisterPrefab("PodiumCharacter", root => root.AddComponent<PodiumCharacter>());
			Engine.RegisterPrefab("Prefabs/Race/LobbyCharacter", root => root.AddComponent<LobbyCharacter>());
			Engine.RegisterPrefab("Prefabs/Race/PositionAvatar", root => root.AddComponent<tk2dSprite>());
			Engine.RegisterPrefab("Prefabs/Race/Countdown", root => root.AddComponent<CountdownLWFSprite>());
			Engine.RegisterPrefab("Prefabs/Race/WaveNumber", root => root.AddComponent<DungeonWaveNumberScript>());
			Engine.RegisterPrefab("Prefabs/Race/Flagbot", root => root.AddComponent<FlagbotLWFScript>());
			Engine.RegisterPrefab("Prefabs/LevelSummaryPanel", root => root.AddComponent<LevelSummary>().leagueBar = Scenes.Part<CurrencyBar>(root.transform, "leagueBar"));
			for (int i = 0; i < StageCount; i++)
				Engine.RegisterPrefab("Stages/Stage" + i, Stage);
			foreach (ThemeID theme in Enum.GetValues(typeof(ThemeID)))
				Engine.RegisterPrefab("Stages/Random" + theme, Stage);
			Weapons.Register();
		}

		/// <summary>A racer of the network (the player's or a bot): its state, director and their helpers on a character controller whose feet are at its position.</summary>
		static void NetworkCharacter(GameObject root)
		{
			root.tag = "Character";
			root.AddComponent<PhotonView>();
			CharacterController controller = root.AddComponent<CharacterController>();
			controller.height = 3f;
			controller.radius = 1f;
			controller.center = new Vector3(0f, 1.5f, 0f);
			// Racers run through each other (the editor's layer matrix): each stands on the ground and meets the
			// weapons and triggers, but does not stop the others.
			root.layer = CharacterLayer;
			root.AddComponent<CharacterSpeedModifier>();
			root.AddComponent<CharacterState>();
			root.AddComponent<CharacterAnimationController>();
			root.AddComponent<MountAnimationController>();
			root.AddComponent<CharacterColor>();
			root.AddComponent<CharacterDirector>();
		}

		/// <summary>A stage: the ground, the start, the finish line trigger, the podium past it and the camera's zoom points.</summary>
		static void Stage(GameObject root)
		{
			Stage stage = root.AddComponent<Stage>();
			GameObject ground = Scenes.Child(root.transform, "Ground");
			ground.tag = "StageGround";
			BoxCollider groundBox = ground.AddComponent<BoxCollider>();
			groundBox.center = new Vector3((PodiumX + 40f) / 2f - 20f, GroundTop - 0.5f, 0f);
			groundBox.size = new Vector3(PodiumX + 60f, 1f, 20f);
			stage.startPosition = Scenes.Child(root.transform, "startPosition").transform;
			GameObject finish = Scenes.Child(root.transform, "finishLinePosition");
			finish.tag = "Finish";
			finish.transform.localPosition = new Vector3(FinishX, GroundTop, 0f);
			BoxCollider finishBox = finish.AddComponent<BoxCollider>();
			finishBox.isTrigger = true;
			finishBox.size = new Vector3(1f, 40f, 20f);
			stage.finishLinePosition = finish.transform;
			Mounts.Stage(root.transform, GroundTop);
			Podium podium = Scenes.Part<Podium>(root.transform, "podium");
			podium.transform.localPosition = new Vector3(PodiumX, GroundTop, 0f);
			podium.firstPosition = Place(podium.transform, "firstPosition", 0f, 2f);
			podium.secondPosition = Place(podium.transform, "secondPosition", -3f, 1.5f);
			podium.thirdPosition = Place(podium.transform, "thirdPosition", 3f, 1f);
			podium.fourthPosition = Place(podium.transform, "fourthPosition", 6f, 0f);
			stage.podium = podium;
			Weapons.Stage(root.transform, GroundTop);
			foreach (float x in new[] { -20f, 0f, FinishX, PodiumX + 10f })
				Place(root.transform, "cameraZoom" + x, x, 0f).gameObject.AddComponent<CameraZoomTransform>();
			Hazards.Place(root);
		}

		static Transform Place(Transform parent, string name, float x, float y)
		{
			Transform t = Scenes.Child(parent, name).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}

		public static void Build(Transform models)
		{
			Transform hud = GameObject.Find("HUD").transform;
			Scenes.Part<PhotonController>(models, "PhotonController");
			Scenes.Part<WeaponController>(models, "WeaponController");
			GameObject raceGO = Scenes.Child(models, "RaceController");
			raceGO.AddComponent<PhotonView>();
			RaceController raceController = raceGO.AddComponent<RaceController>();
			raceController.countDownLWFPrefab = Resources.Load("Prefabs/Race/Countdown") as GameObject;
			raceController.waveNumberPrefab = Resources.Load("Prefabs/Race/WaveNumber") as GameObject;
			raceController.flagbotPrefab = Resources.Load("Prefabs/Race/Flagbot") as GameObject;
			GameObject roomGO = Scenes.Child(models, "RoomController");
			roomGO.AddComponent<PhotonView>();
			roomGO.AddComponent<RoomController>();

			Lobby lobby = Scenes.Part<Lobby>(hud, "Lobby");
			lobby.lobbyCharacterPrefab = Resources.Load("Prefabs/Race/LobbyCharacter") as GameObject;
			RaceHUD raceHUD = hud.Find("RaceHUD").GetComponent<RaceHUD>();
			lobby.playerQuickChat = raceHUD.playerQuickChat;
			raceHUD.PositionIndicator.indicatorPrefab = Resources.Load("Prefabs/Race/PositionAvatar") as GameObject;
			// Its buttons are named apart from the intro's continueButton, which the HUD would otherwise shadow.
			EndRaceSummaryPanel summary = Scenes.Part<EndRaceSummaryPanel>(hud, "EndRaceSummaryPanel");
			summary.continueButton = Scenes.Part<tk2dButton>(summary.transform, "raceContinueButton");
			summary.retryButton = Scenes.Part<tk2dButton>(summary.transform, "raceRetryButton");
			// Its reward boxes, shown and hidden with it: the energy pack parts and the star bar with its chest.
			summary.energyPackRewardBox = Scenes.Part<EnergyPackRewardBoxScript>(summary.transform, "EnergyPackRewardBox");
			summary.starsRewardBox = Scenes.Part<StarsRewardBoxScript>(summary.transform, "StarsRewardBox");
			TreasureChestPanel chest = Scenes.Part<TreasureChestPanel>(summary.starsRewardBox.transform, "TreasureChestPanel");
			summary.starsRewardBox.treasureChestPanel = chest;
			// The chest's parts sit in its panel, hidden with it.
			chest.panel = Scenes.Child(chest.transform, "panel");
			chest.chestSprite = Scenes.Part<tk2dSprite>(chest.panel.transform, "chestSprite");
			chest.titleText = Scenes.Part<SpriteText>(chest.panel.transform, "titleText");
			chest.rewardText = Scenes.Part<SpriteText>(chest.panel.transform, "rewardText");
			chest.gemIcon = Scenes.Part<tk2dSprite>(chest.panel.transform, "gemIcon");
			chest.closeButton = Scenes.Part<tk2dButton>(chest.panel.transform, "closeButton");
			Scenes.Part<NextRaceButton>(hud, "NextRaceButton");
			Scenes.Part<RespawnTime>(models, "RespawnTime");

			GameObject map = new GameObject("Map");
			Map mapScript = map.AddComponent<Map>();
			map.AddComponent<TouchManager>();
			for (int i = 0; i < StageCount; i++) {
				// Built inactive so the button's number is set before its Awake registers it with the map.
				GameObject buttonGO = Scenes.Child(map.transform, "LevelButton" + i);
				buttonGO.SetActive(false);
				buttonGO.transform.localPosition = new Vector3(i * 4f, 0f, 0f);
				LevelButton levelButton = buttonGO.AddComponent<LevelButton>();
				levelButton.levelID = i;
				tk2dButton button = buttonGO.AddComponent<tk2dButton>();
				button.targetObject = buttonGO;
				button.messageName = "ButtonPressedHandler";
				button.ButtonDownEvent += b => buttonGO.SendMessage("ButtonDownHandler", b);
				button.ButtonUpEvent += b => buttonGO.SendMessage("ButtonUpHandler", b);
				buttonGO.SetActive(true);
			}
		}
	}
}
