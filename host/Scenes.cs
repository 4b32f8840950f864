// The scene and prefab table: for each scene and prefab path the game loads, which of the game's own components sit
// on which object and which references between them the editor would have set. Not layout, not art: the engine
// stand-in gives every other serialized field a blank placeholder.
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Program.Main calls Register before loading LoadingScene, so both scene builders and every
	/// prefab builder are in place before the first scene or prefab is built.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("LoadingScene", BuildLoadingScene);
			Engine.RegisterScene("PlayScene", BuildPlayScene);
			// The shader is handed over as a ready asset under its load path, not built by a
			// prefab builder.
			Engine.RegisterAsset("LWFShaders/AddSolidColorShader", new Shader { name = "AddSolidColorShader" });
			Panels.Register();
			Account.Register();
			Town.Register();
			WeaponShop.Register();
			MonsterShop.Register();
			RingShop.Register();
			Academy.Register();
			Customization.Register();
			// Race.Register also registers the mounts and weapons prefabs and keeps the racers'
			// layer (8) from colliding with itself.
			Race.Register();
			// Each detail bubble carries the currency it shows; the Wood bubble is given
			// CurrencyType.Beans, matching the stats bar's beans bar.
			Engine.RegisterPrefab("Prefabs/HUD/GoldDetailBubble", root => root.AddComponent<GoldDetailBubbleScript>().BubbleType = CurrencyType.Gold);
			Engine.RegisterPrefab("Prefabs/HUD/WoodDetailBubble", root => root.AddComponent<WoodDetailBubbleScript>().BubbleType = CurrencyType.Beans);
			Engine.RegisterPrefab("Prefabs/HUD/EnergyDetailBubble", root => root.AddComponent<EnergyDetailBubbleScript>().BubbleType = CurrencyType.Energy);
			Engine.RegisterPrefab("Prefabs/HUD/XPDetailBubble", root => root.AddComponent<XPDetailBubbleScript>().BubbleType = CurrencyType.XP);
			Engine.RegisterPrefab("Prefabs/HUD/CPDetailBubble", root => root.AddComponent<CPDetailBubbleScript>().BubbleType = CurrencyType.CP);
		}

		/// <summary>A new object, under a parent if one is given.</summary>
		public static GameObject Child(Transform parent, string name)
		{
			// With worldPositionStays false the child keeps its zero local position, so it sits at
			// the parent's origin until a caller such as Place moves it; with a null parent the
			// object stays at the scene root.
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>
		/// Each call makes a new object, so two calls with the same name under one parent give two
		/// separate objects.
		/// </summary>
		public static T Part<T>(Transform parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

		/// <summary>The HUD camera's parts: the stats bar and its buttons, the map button, the friends panel, the race HUD.</summary>
		static void BuildHUD(Transform hud)
		{
			Part<MapHudRef>(hud, "MapHudRef");
			StatsBar statsBar = Part<StatsBar>(hud, "StatsBar");
			statsBar.playerGoldBar = Part<CurrencyBar>(statsBar.transform, "playerGoldBar");
			statsBar.playerDiamondBar = Part<CurrencyBar>(statsBar.transform, "playerDiamondBar");
			statsBar.playerBeansBar = Part<CurrencyBar>(statsBar.transform, "playerBeansBar");
			statsBar.playerEnergyBar = Part<CurrencyBar>(statsBar.transform, "playerEnergyBar");
			// Only this bar is marked as the energy bar; the other currency bars keep the default.
			statsBar.playerEnergyBar.energyBar = true;
			statsBar.playerEXPBar = Part<ExpBar>(statsBar.transform, "playerEXPBar");
			statsBar.playerCPBar = Part<CurrencyBar>(statsBar.transform, "playerCPBar");
			Part<PlayerInfoButtonScript>(hud, "PlayerInfoButton");
			Part<FriendsButtonScript>(hud, "FriendsButton");
			Part<FeedbackButtonScript>(hud, "FeedbackButton");
			Part<ReplayButtonScript>(hud, "ReplayButton");
			Account.BuildHUD(hud);
			// Each tab holds its own list; the chat's tab its title too.
			FriendsPanel friendsPanel = Part<FriendsPanel>(hud, "FriendsPanel");
			// Each list sits under its tab's object, so showing or hiding a tab carries its list
			// along.
			friendsPanel.friendsTab = Child(friendsPanel.transform, "friendsTab");
			friendsPanel.friendsScrollList = Part<UIScrollList>(friendsPanel.friendsTab.transform, "friendsScrollList");
			friendsPanel.chatTab = Child(friendsPanel.transform, "chatTab");
			friendsPanel.chatScrollList = Part<UIScrollList>(friendsPanel.chatTab.transform, "chatScrollList");
			friendsPanel.chatNameText = Part<SpriteText>(friendsPanel.chatTab.transform, "chatNameText");

			RaceHUD raceHUD = Part<RaceHUD>(hud, "RaceHUD");
			Transform r = raceHUD.transform;
			raceHUD.weaponButton = Part<WeaponButton>(r, "WeaponButton");
			raceHUD.MountButton = Part<MountButtonScript>(r, "MountButton");
			raceHUD.mountBar = Part<MountBarScript>(r, "MountBar");
			raceHUD.PositionIndicator = Part<PositionIndicatorScript>(r, "PositionIndicator");
			raceHUD.pauseButton = Part<PauseButton>(r, "PauseButton");
			// The pause panel hangs under RaceHUD beside its button, not under the button, and the
			// button holds the reference.
			raceHUD.pauseButton.pausePanel = Part<PausePanel>(r, "PausePanel");
			raceHUD.playerQuickChat = Part<PlayerQuickChat>(r, "PlayerQuickChat");
			raceHUD.endRaceTimer = Part<RaceHUD.EndRaceTimer>(r, "EndRaceTimer");
			Friends.Build(hud);
		}

		/// <summary>The loading scene: LoadingModel and the models that live across scenes, on one kept object.</summary>
		static void BuildLoadingScene()
		{
			GameObject root = new GameObject("LoadingScene");
			LoadingModel loadingModel = root.AddComponent<LoadingModel>();
			// The root holds itself as LoadingSceneGO, so LoadingModel can reach the object that
			// carries all the models built here.
			loadingModel.LoadingSceneGO = root;
			// The BetaLanguagePanel prefab is already registered by Panels.Register, which runs
			// before any scene is loaded.
			loadingModel.betaLanguagePanelPrefab = Resources.Load("Prefabs/BetaLanguagePanel") as GameObject;
			root.AddComponent<SaveModel>();
			root.AddComponent<PlayerModel>();
			root.AddComponent<LocalizationModel>();
			root.AddComponent<SoundController>();
			root.AddComponent<NotificationModel>();
			root.AddComponent<ServerController>();
			root.AddComponent<ServerVarsModel>();
			root.AddComponent<ServerModel>();
			root.AddComponent<FileModel>();
			root.AddComponent<AccountController>();
			root.AddComponent<FacebookModel>();
			root.AddComponent<AdsModel>();
			root.AddComponent<IAPModel>();
			root.AddComponent<AnalyticsModel>();
			root.AddComponent<BetaFeedbackController>();
			root.AddComponent<ChatController>();
			root.AddComponent<FriendsModel>();
			root.AddComponent<EmoticonModel>();
		}

		/// <summary>The play scene: the game's models, the cameras with the HUD, the town and the map.</summary>
		static void BuildPlayScene()
		{
			GameObject mainCamera = new GameObject("MainCamera");
			// The MainCamera tag is what Unity's Camera.main looks up.
			mainCamera.tag = "MainCamera";
			Camera camera = mainCamera.AddComponent<Camera>();
			camera.orthographicSize = 10f;
			mainCamera.transform.position = new Vector3(0, 0, -10);
			MainCameraScript mainCameraScript = mainCamera.AddComponent<MainCameraScript>();
			mainCameraScript.theCamera = camera;

			GameObject hudGO = new GameObject("HUD");
			Camera hudCamera = hudGO.AddComponent<Camera>();
			hudCamera.orthographicSize = 10f;
			// Depth 1 draws the HUD camera after the main camera (default depth 0), so the HUD
			// shows over the world; both cameras share the same position and size.
			hudCamera.depth = 1;
			hudGO.transform.position = new Vector3(0, 0, -10);
			hudGO.AddComponent<HUD>();
			// BuildHUD must run before Race.Build, which finds the HUD by name and reads RaceHUD's
			// playerQuickChat and PositionIndicator set here.
			BuildHUD(hudGO.transform);

			GameObject models = new GameObject("GameModel");
			models.AddComponent<GameModel>();
			models.AddComponent<GameController>();
			models.AddComponent<PanelModel>();
			models.AddComponent<TutorialModel>();
			models.AddComponent<TouchModel>();
			models.AddComponent<EnergyController>();
			models.AddComponent<AchievementsModel>();
			models.AddComponent<LeagueModel>();
			models.AddComponent<StageController>();
			models.AddComponent<NarratorModel>();
			models.AddComponent<DungeonModel>();
			// Each building model gets its own child object, and its buildingID is set as it is
			// added.
			Child(models.transform, "GoldVaultModel").AddComponent<GoldVaultModel>();
			Child(models.transform, "WeaponShopModel").AddComponent<WeaponShopModel>().buildingID = BuildingID.WeaponShop;
			Child(models.transform, "MonsterShopModel").AddComponent<MonsterShopModel>().buildingID = BuildingID.MonsterShop;
			Child(models.transform, "RingShopModel").AddComponent<RingShopModel>().buildingID = BuildingID.RingShop;
			Child(models.transform, "AcademyModel").AddComponent<AcademyModel>().buildingID = BuildingID.Academy;
			Child(models.transform, "PlayerCustomizationModel").AddComponent<PlayerCustomizationModel>();
			Child(models.transform, "WeaponModel").AddComponent<WeaponModel>();

			Town.Build(hudGO.transform);

			// Race.Build creates the Map object, so it must come before Multiplayer.Build, which
			// finds Map by name to hang the multiplayer interface on it.
			Race.Build(models.transform);
			Multiplayer.Build(hudGO.transform);
		}
	}
}
