/*
 * Drives game start-up from the loading scene. It restores the local save and takes one of three
 * paths: a new account, continuing with a token stored in the master save, or a normal resume. It
 * then starts resource sync and loads PlayScene once that sync finishes. Several coroutines poll
 * isPlaySceneLoaded, the auth token and internet access before acting, so they only move forward
 * after SetPlaySceneLoaded is called. The server's shops reply triggers a thieves request, and the
 * handler for that reply calls DoneSyncingGame, which hides the splash, picks Map or Town and
 * fires gameSyncedDelegate. The same persistent object also owns a counted busy spinner and the
 * alert, update and reconnect panels shown in front of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LoadingModel : MonoBehaviour
{
	/// <summary>
	/// Set in Awake by CheckIsLoadingScene; when true, Start also schedules the PlayScene load.
	/// </summary>
	private bool isLoadingScene = true;
	public delegate void GameSyncedDelegate();
	public delegate void PlaySceneLoadedDelegate();
	/// <summary>
	/// Besides its name, this gates whether SyncModelsSoon calls HandleInvalidToken while it waits
	/// on an empty token.
	/// </summary>
	static public bool PrintStartingLogs = true;
	/// <summary>
	/// Assigned in Awake, so instance stays null until a LoadingModel has woken, and the most
	/// recent one to wake replaces any earlier one.
	/// </summary>
	private static LoadingModel sharedInstance;
	public static LoadingModel instance
	{
		get
		{
			return sharedInstance;
		}
	}
	/// <summary>
	/// Reset to false in Awake and set to true only by SetPlaySceneLoaded; most coroutines here
	/// poll it before touching panels.
	/// </summary>
	public static bool isPlaySceneLoaded{get;private set;}
	
	public GameObject busySpinGO;
	public GameObject splashGO;
	public tk2dButton darkScreenButton1;
	public tk2dButton darkScreenButton2;
	public GameObject LoadingSceneGO;
	public SpriteText bubbleText;
	public GameObject betaLanguagePanelPrefab;
	
	private Transform theTransform;
	/// <summary>
	/// Count of ShowBusySpin calls not yet matched by StopBusySpin; the spinner shows while it is
	/// above zero.
	/// </summary>
	private int busySpinCount;
	private static bool creatingNewGame;		// if this model comes from a new (version update) game, you need to create a new game

	bool isReconnectPanelShowing;
	
	bool syncedFirstTime;
	/// <summary>
	/// Set by AllResourcesSynced; LoadMainGameSoon waits on it before loading PlayScene.
	/// </summary>
	bool checkedHashFiles;
	
	private int syncedFileCount;
	
	public static PlaySceneLoadedDelegate playSceneLoadedDelegate;
	public static GameSyncedDelegate gameSyncedDelegate;
	/// <summary>
	/// Stops HandleInvalidTokenSoon from raising a second login panel; it is cleared three seconds
	/// after a panel appears.
	/// </summary>
	public bool invalidTokenHandled;
	
	void Awake()
	{
		LoadingModel.isPlaySceneLoaded = false;
		
		sharedInstance = this;
		// Keeps this object, with its splash and spinner, alive across the later PlayScene and
		// LoadingScene loads.
		DontDestroyOnLoad(gameObject);
		theTransform = transform;
		// DoneLoadingGame later moves x and y onto the HUD but keeps this z.
		theTransform.position = new Vector3(0,0,1);
		// Must run before Start, because Start reads isLoadingScene.
		CheckIsLoadingScene();
	}
	
	// Use this for initialization
	private void Start ()
	{
		// Keeps the device screen from sleeping during the long start-up sync.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		SetupGame();
		
		// When this object wakes in a scene that already has a GameModel, PlayScene is not loaded
		// again.
		if(isLoadingScene)
		{
			StartCoroutine(LoadMainGameSoon());
		}
	}
	
	static private Dictionary <string, int> ly;
	
	/// <summary>
	/// Releases every coroutine here that polls isPlaySceneLoaded, then invokes the optional
	/// listener.
	/// </summary>
	public static void SetPlaySceneLoaded()
	{
		isPlaySceneLoaded = true;
		
		if(playSceneLoadedDelegate != null)
		{
			playSceneLoadedDelegate();
		}
	}
	
	private void SetupGame()
	{
		// LoadGame's return value marks a brand-new game.
		creatingNewGame = SaveModel.instance.LoadGame();
		
		bool newAdventureFromBattle = false;
		// A token of at least two characters in the latest master save selects the new-adventure
		// path and overrides the new-game flag, so the existing account is reused.
		if(SaveModel.instance.GetLatestMasterSaveFile().newSaveFileToken != null && SaveModel.instance.GetLatestMasterSaveFile().newSaveFileToken.Length > 1)
		{
			newAdventureFromBattle = true;
			
			creatingNewGame = false;
		}
		
		if(creatingNewGame)
		{
			// Only English goes straight to the account check; any other default language shows
			// the language panel first.
			LocalizationModel.instance.SetLanguage(LocalizationModel.instance.GetDefaultLanguage());
			if(PlayerModel.instance.optionsLanguage == Language.English)
			{
				NewAccountAction();
			}
			else
			{
				// Passing true tells the language panel to start a new adventure after the choice
				// is made.
				StartCoroutine(AskForLanguageSoon(true));
			}
		}
		else if (newAdventureFromBattle)
		{
			SaveFile masterSaveFile = SaveModel.instance.GetCurrentSaveFile();

			// With no stored player info, only the login name and token from the master save are
			// applied, not a saved profile.
			if(masterSaveFile == null || masterSaveFile.playerInfoSaveString == null)
			{
				LocalizationModel.instance.SetLanguage(LocalizationModel.instance.GetDefaultLanguage());
				// Of all the default languages, only Simplified Chinese prompts for a language on
				// this path.
				if(PlayerModel.instance.optionsLanguage == Language.ChineseSimp)
				{
					StartCoroutine(AskForLanguageSoon(false));
				}
			
				PlayerModel.instance.SetLoginName(SaveModel.instance.GetLatestMasterSaveFile().lastLoginName);
				PlayerModel.instance.SetAuthToken(SaveModel.instance.GetLatestMasterSaveFile().newSaveFileToken);
			}
			else
			{
				// Save strings are JSON; the as cast yields null if the root is not an object.
				Dictionary <string, object> playerInfo = MiniJSON2.Json.Deserialize(masterSaveFile.playerInfoSaveString) as Dictionary<string, object>;				
				PlayerModel.instance.LoadPlayerSave(playerInfo);

				Dictionary <string, object> playerChatInfo = MiniJSON2.Json.Deserialize(masterSaveFile.playerChatSaveString) as Dictionary<string, object>;		
				// FriendsModel may not exist yet, in which case the chat save is skipped.
				if(FriendsModel.instance != null)
				{
					FriendsModel.instance.LoadChatSave(playerChatInfo);
				}
				PlayerModel.instance.SetLoginName(SaveModel.instance.GetLatestMasterSaveFile().lastLoginName);
				PlayerModel.instance.SetAuthToken(SaveModel.instance.GetLatestMasterSaveFile().newSaveFileToken);
			}
		}
		else
		{
			// Normal start-up
			SaveFile masterSaveFile = SaveModel.instance.GetCurrentSaveFile();
			
			if(masterSaveFile == null || masterSaveFile.playerInfoSaveString == null)
			{
				LocalizationModel.instance.SetLanguage(LocalizationModel.instance.GetDefaultLanguage());
				NewAccountAction();
			}
			else
			{
				LocalizationModel.instance.SetLanguage(LocalizationModel.instance.GetDefaultLanguage());
				Dictionary <string, object> playerInfo = MiniJSON2.Json.Deserialize(masterSaveFile.playerInfoSaveString) as Dictionary<string, object>;				
				PlayerModel.instance.LoadPlayerSave(playerInfo);
			
				Dictionary <string, object> playerChatInfo = MiniJSON2.Json.Deserialize(masterSaveFile.playerChatSaveString) as Dictionary<string, object>;
				if(FriendsModel.instance != null)
				{
					FriendsModel.instance.LoadChatSave(playerChatInfo);
				}
			}
		}
		
		// Resource sync and model sync run side by side; AllResourcesSynced is what releases
		// LoadMainGameSoon.
		FileModel.instance.SyncAllResources(new FileModel.AllResourcesSynced(AllResourcesSynced));
		StartCoroutine(SyncModelsSoon());
		// Consumes the token after it has been copied into PlayerModel, so a later check of this
		// master save no longer finds one of two or more characters.
		SaveModel.instance.GetLatestMasterSaveFile().SetNewSaveFileToken(string.Empty);
	}
	
	/// <summary>
	/// Public entry point for showing the language panel on demand.
	/// </summary>
	public void TestAskForLanguageSoon(bool iNewAdventure)
	{
		StartCoroutine(AskForLanguageSoon(iNewAdventure));
	}
	
	private IEnumerator AskForLanguageSoon(bool iNewAdventure)
	{
		// Creating a panel needs both GameModel and the loaded play scene; the check repeats every
		// 0.1 s.
		while(GameModel.instance == null || LoadingModel.isPlaySceneLoaded == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		GameObject betaLanguagePanelScriptGO = PanelModel.instance.CreatePanel(betaLanguagePanelPrefab);
		BetaLanguagePanelScript betaLanguagePanelScript = betaLanguagePanelScriptGO.GetComponent<BetaLanguagePanelScript>();
		betaLanguagePanelScript.SetNeedToStartNewAdventrue(iNewAdventure);
	}
	
	/// <summary>
	/// Goes on to CheckForExistingAccount, which asks the server about this device's advertising ID
	/// before any new adventure begins.
	/// </summary>
	private void NewAccountAction()
	{
		bool iPlatformSupportsFacebook = false;
		if (iPlatformSupportsFacebook)
		{
			StartNewAdventure();
		}
		else
		{
			StartCoroutine(CheckForExistingAccount());
		}
	}
	
	private void AllResourcesSynced()
	{
		checkedHashFiles = true;
	}
	
	/// <summary>
	/// Ignored for new games and while an earlier invalid-token prompt is still pending; the real
	/// check runs three seconds later.
	/// </summary>
	public void HandleInvalidToken()
	{
		if(!creatingNewGame && !invalidTokenHandled)
		{
			StartCoroutine(HandleInvalidTokenSoon());
		}
	}
	
	private IEnumerator HandleInvalidTokenSoon()
	{
		// The delay gives a sync still in flight the chance to succeed before the player is
		// prompted.
		yield return new WaitForSeconds(3);
		if(PlayerModel.instance.playerSynced == false &&
			invalidTokenHandled == false &&
			UserLoginPanelScript.isLoginPanelShowing == false &&
			PlayerModel.instance.playerSynced == false)
		{
			invalidTokenHandled = true;
			UserLoginPanelScript userLoginPanelScript = PanelModel.instance.CreateUserLoginPanel();
			userLoginPanelScript.usernameInput.Text = SaveModel.instance.GetLastLoginName();
			// A token of two or more characters that still failed is reported as a sign-in on
			// another device; with a shorter token only the login panel appears.
			if(PlayerModel.instance.authToken.Length > 1)
			{
				AlertPanelScript alertPanelScript = PanelModel.instance.CreateAlertPanel(null, null, "LOGIN_FAILED", "ACCOUNT_SIGNED_IN_OTHER_DEVICE");
				alertPanelScript.bigCloseButtonNeedToDestroyPanel = false;
			}
			// Keeps invalidTokenHandled set for three more seconds so repeated calls do not stack
			// panels.
			yield return new WaitForSeconds(3);
			invalidTokenHandled = false;
		}
	}
	
	private IEnumerator CheckForExistingAccount()
	{
		while(GameModel.instance == null || LoadingModel.isPlaySceneLoaded == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// NEW ADVENTURE STARTER HERE
		string adID = PlayerModel.GetAdvertisingID();
		// The advertising ID is sent as the lookup key and also as the sender ID that the handlers
		// receive.
		ServerController.instance.CheckIfPlayerExists(adID, new ServerController.ConnectionSuccessfulDelegate(CheckForExitingAccountSuccessfulHandler), new ServerController.ConnectionFailedDelegate(CheckForExitingAccountFailedHandler), PlayerModel.GetAdvertisingID());
	}
	
	private void CheckForExitingAccountSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		bool has_facebook_account = ServerController.GetBoolFromResponseData("facebook_account", iResult);
		bool has_password = ServerController.GetBoolFromResponseData("has_password", iResult);
		string login_name = ServerController.GetStringFromResponseData("login_name", iResult);
		
		// An account protected by Facebook or a password needs an explicit login; otherwise the
		// server's auth token is adopted directly.
		if(has_facebook_account || has_password)
		{
			bool yes_to_facebook = false;
			string title = "EXISTING_ACCOUNT";
			string description = "LOGIN_EXIST_ACCOUNT";
			// Puts the login name in place of the [XXX] marker in the localized text.
			description = GHTool.ReplaceStringInString(LocalizationModel.instance.GetLocalizedString(description), "[XXX]", login_name);

			AlertPanelScript alertPanelScript = PanelModel.instance.CreateConfirmationPanel(new AlertPanelScript.YesButtonDelegate(LoginFromOldAccountPanelYesHandler), new AlertPanelScript.NoButtonDelegate(LoginFromOldAccountPanelNoHandler), null, title, description);
			// parameter1 carries the login name to the Yes handler for prefilling;
			// pressButtonDestroyPanel false leaves removing the panel to the handlers.
			alertPanelScript.parameter1 = login_name;
			alertPanelScript.parameter2 = yes_to_facebook;
			alertPanelScript.pressButtonDestroyPanel = false;
			alertPanelScript.bigCloseButtonNeedToDestroyPanel = false;
			alertPanelScript.ShowSmallCloseButton(false);
		}
		else
		{
			string authToken = ServerController.GetStringFromResponseData("auth_token", iResult);
			// The login name is stored in lower case, while the display name keeps the server's
			// casing.
			PlayerModel.instance.SetLoginName(login_name.ToLower());
			PlayerModel.instance.SetDisplayName(login_name);
			PlayerModel.instance.SetAuthToken(authToken);
		}
	}
	
	/// <summary>
	/// Any failure of the account check falls back to starting a new adventure.
	/// </summary>
	private void CheckForExitingAccountFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		StartNewAdventure();
	}
	
	private void LoginFromOldAccountPanelYesHandler(PanelScript iPanelScript)
	{
		// parameter1 is still read from this panel after Destroy is called.
		iPanelScript.Destroy();
		UserLoginPanelScript userLoginPanelScript = PanelModel.instance.CreateUserLoginPanel();
		if(iPanelScript.parameter1 != null)
		{
			string login_name = iPanelScript.parameter1.ToString();
			// Names of fewer than two characters are not prefilled.
			if(login_name != null && login_name.Length > 1)
			{
				userLoginPanelScript.usernameInput.Text = login_name;
			}
		}
	}
	
	private void LoginFromOldAccountPanelNoHandler(PanelScript iPanelScript)
	{
		GameObject.Destroy(iPanelScript.gameObject);
		// NEW ADVENTURE STARTER HERE
		StartNewAdventure();
	}
	
	public void StartNewAdventure()
	{
		StartCoroutine(StartNewAdventureAction());
	}
	
	private IEnumerator StartNewAdventureAction()
	{
		// Waits only for the play scene, not for GameModel.
		while(LoadingModel.isPlaySceneLoaded == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// In test mode with skipIntroInTestMode set, the starting character panel opens directly
		// and the first two tutorials are marked complete instead of playing the intro.
		if (GameModel.skipIntroInTestMode && GameModel.isTestMode)
		{
			PanelModel.instance.CreatePanel(Resources.Load("Prefabs/StartingCharacterPanel") as GameObject);
			PlayerModel.instance.CompleteTutorial(TutorialID.Tutorial0);
			PlayerModel.instance.CompleteTutorial(TutorialID.Tutorial1);
		}
		else
		{
			TutorialModel.instance.DoIntroSequence();
		}
	}
	
	private IEnumerator LoadMainGameSoon()
	{
		// Rechecks every 0.5 s until AllResourcesSynced sets checkedHashFiles.
		while(!checkedHashFiles)
		{
			if(GameModel.isTestMode)
			{
				Debug.Log("Waiting for sync");
			}
			yield return new WaitForSeconds(0.5f);
		}
		
		Application.LoadLevel("PlayScene");
		// The short wait lets the new scene start before the token is checked.
		yield return new WaitForSeconds(0.1f);
		
		// Only an empty, non-null token, once the scene reports loaded, brings up the login panel.
		if (PlayerModel.instance.authToken != null &&
			PlayerModel.instance.authToken.Length == 0 && 
			LoadingModel.isPlaySceneLoaded == true)
		{
			PanelModel.instance.CreateUserLoginPanel();
		}
	}
	
	public void SyncModel(string[] models)
	{
		ServerController.instance.SyncPlayerModels(models, new ServerController.ConnectionSuccessfulDelegate(SyncModelHandler), null);
	}
	
	private IEnumerator SyncModelsSoon()
	{
		// Needs a non-empty token, internet access and the loaded play scene, rechecked every 0.5
		// s.
		while(PlayerModel.instance.authToken == null ||
			PlayerModel.instance.authToken.Length == 0 ||
			ServerController.instance.HasInternet() == false ||
			LoadingModel.isPlaySceneLoaded == false)
		{
			if(PrintStartingLogs)
			{
				// While waiting, an empty token calls HandleInvalidToken again on each pass; that
				// method's own flag keeps it to one prompt at a time.
				if(PlayerModel.instance.authToken != null)
				{
					if(PlayerModel.instance.authToken.Length == 0)
					{
						HandleInvalidToken();
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		
		// thieves is not in this list; it is requested on its own after the shops reply has been
		// applied.
		string[] models = new string[] {"shops", "weapons", "monsters", "stats", "player", "rings", "achievements"};
		
		// There is internet connection, sync away
		ServerController.instance.SyncPlayerModels(models, new ServerController.ConnectionSuccessfulDelegate(SyncModelHandler), null);
	}
	
	private void SyncModelHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		// Handles every sync reply, the later thieves reply included; keys not listed here are
		// ignored.
		foreach(KeyValuePair<string, object> pair in iResult)
		{
			switch(pair.Key)
			{
			case "shops":
				// Building states load before thieves is requested, and it is the thieves reply
				// that ends loading through DoneSyncingGame.
				SyncShopModels((Dictionary<string, object>)pair.Value);
				string[] models = new string[] {"thieves"};
				ServerController.instance.SyncPlayerModels(models, new ServerController.ConnectionSuccessfulDelegate(SyncModelHandler), null);
				break;
			case "weapons":
				WeaponShopModel.instance.SyncWeaponLevels((List<object>)pair.Value);
				break;
			case "monsters":
				MonsterShopModel.instance.SyncMonsterLevels((List<object>)pair.Value);
				break;
			case "rings":
				RingShopModel.instance.SyncRings((List<object>)pair.Value);
				break;
			case "stats":
				AcademyModel.instance.SyncAcademyStatLevels((List<object>)pair.Value);
				break;
			case "player":
				Dictionary<string, object> playerDictionary = (Dictionary<string, object>)pair.Value;
				PlayerModel.instance.SyncPlayerModel(playerDictionary, false);
				// Selections are applied later by a coroutine that waits for the weapon, monster
				// and customization lists to sync.
				StartCoroutine(SyncCustomizations((Dictionary<string, object>)playerDictionary["current_customizations"]));
				PlayerCustomizationModel.instance.SyncUnlockedCustomizations((List<object>)playerDictionary["purchased_customizations"]);
				EmoticonModel.instance.SyncUnlockedEmoticonPacks((List<object>)playerDictionary["purchased_emoticon_packs"]);
				RingShopModel.instance.SyncGems((Dictionary<string, object>)playerDictionary["gems"]);
				// Glowstones arrive as any value whose string form parses as an int, for example
				// "25" becomes 25.
				RingShopModel.instance.SyncGlowStones(int.Parse(playerDictionary["glowstones"].ToString()));
				EnergyController.instance.SyncEnergy((Dictionary<string, object>)playerDictionary["energy_info"]);
				TutorialModel.instance.CheckAndoShowBuildings();
				break;
			case "achievements":
				AchievementsModel.instance.SyncAchievements((List<object>)pair.Value);
				break;
			case "thieves":
				ThiefModel.SyncThieves((List<object>)pair.Value);
				DoneSyncingGame();
				break;
			}
		}
		// Set after every reply is handled, not only the first one.
		syncedFirstTime = true;
	}
	
	/// <summary>
	/// Each building reads its state from its own key; these indexers throw KeyNotFoundException
	/// when a key is absent.
	/// </summary>
	private void SyncShopModels(Dictionary<string, object> shopModelStates)
	{
		int level;
		System.DateTime busyUntil;
		
		//weapon
		ParseShopState((Dictionary<string, object>)shopModelStates["weapon_shop"], out level, out busyUntil);
		WeaponShopModel.instance.LoadBuildingState(level, busyUntil);
		
		//monster module
		System.DateTime lastCollected;
		int collectedAmount;
		Dictionary<string, object> monsterShopState = (Dictionary<string, object>)shopModelStates["monster_shop"];
		ParseShopState(monsterShopState, out level, out busyUntil, out lastCollected, out collectedAmount);
		// Defaults to true when the server leaves the flag out or sends null.
		bool hatchedMonsterThisLevel = true;
		if(monsterShopState.ContainsKey("hatched_monster_this_level") && monsterShopState["hatched_monster_this_level"] != null)
		{
			hatchedMonsterThisLevel = bool.Parse(monsterShopState["hatched_monster_this_level"].ToString());
		}
		MonsterShopModel.instance.LoadBuildingState(level, busyUntil, lastCollected, collectedAmount, hatchedMonsterThisLevel);
		
		//academy
		ParseShopState((Dictionary<string, object>)shopModelStates["academy"], out level, out busyUntil);
		AcademyModel.instance.LoadBuildingState(level, busyUntil);
		
		//gold vault
		ParseShopState((Dictionary<string, object>)shopModelStates["gold_vault"], out level, out busyUntil, out lastCollected, out collectedAmount);
		GoldVaultModel.instance.LoadBuildingState(level, busyUntil, lastCollected, collectedAmount);
		
		//ring shop
		Dictionary<string, object> ringShopState = (Dictionary<string, object>)shopModelStates["ring_shop"];
		ParseShopState(ringShopState, out level, out busyUntil);
		string weldingRingString = null;
		if(ringShopState.ContainsKey("welding_ring") && ringShopState["welding_ring"] != null)
		{
			weldingRingString = ringShopState["welding_ring"].ToString();
		}
		// A missing welded_at leaves the default DateTime, which equals DateTime.MinValue.
		System.DateTime weldedAt = new System.DateTime();
		if(ringShopState.ContainsKey("welded_at") && ringShopState["welded_at"] != null)
		{
			weldedAt = System.DateTime.Parse(ringShopState["welded_at"].ToString());
		}
		RingShopModel.instance.LoadBuildingState(level, busyUntil, weldingRingString, weldedAt);

	}
	
	private void SyncShopModelsFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		if(GameModel.isTestMode)
		{
			Debug.LogError("SyncShopModelsFailedHandler:" + iErrorCode + ":" + iErrorMessage);
		}
		// Error codes that contain "amazon" are also sent as a crash report stamped with the
		// current local time.
		if(iErrorCode.Contains("amazon"))
		{
			ServerController.instance.ReportCrash(System.DateTime.Now, "Reported by Alex:"+iErrorCode, null, null, null);
		}
	}
	
	/// <summary>
	/// Extends the two-output overload with collection data: a missing last_collected gives the
	/// default DateTime and a missing collected_amount gives 0.
	/// </summary>
	private void ParseShopState(Dictionary<string, object> shopState, out int level, out System.DateTime busyUntil, out System.DateTime lastCollected, out int collectedAmount)
	{
		ParseShopState(shopState, out level, out busyUntil);
		
		lastCollected = new System.DateTime();
		if(shopState.ContainsKey("last_collected") && shopState["last_collected"] != null)
		{
			lastCollected = System.DateTime.Parse(shopState["last_collected"].ToString());
		}
		
		if(shopState.ContainsKey("collected_amount"))
		{
			collectedAmount = int.Parse(shopState["collected_amount"].ToString());
		}
		else
		{
			collectedAmount = 0;
		}
	}
	
	/// <summary>
	/// level is required and parsed from its string form, for example "3" gives 3; upgraded_at
	/// becomes busyUntil when present, otherwise DateTime.MinValue.
	/// </summary>
	private void ParseShopState(Dictionary<string, object> shopState, out int level, out System.DateTime busyUntil)
	{
		level = int.Parse(shopState["level"].ToString());
		busyUntil = new System.DateTime();
		if(shopState.ContainsKey("upgraded_at") && shopState["upgraded_at"] != null)
		{
			busyUntil = System.DateTime.Parse(shopState["upgraded_at"].ToString());
		}
		else
		{
			busyUntil = System.DateTime.MinValue;
		}
	}
	
	/// <summary>
	/// Three stages run in order, and each selection is applied only after its model reports
	/// synced; weapon selections are keyed by WeaponType member names.
	/// </summary>
	private IEnumerator SyncCustomizations(Dictionary<string, object> customizations)
	{
		while(WeaponShopModel.instance.WeaponSynced == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// Keys must match the enum member names exactly.
		foreach(string weaponType in System.Enum.GetNames(typeof(WeaponType)))
		{
			if(customizations.ContainsKey(weaponType))
			{
				WeaponShopModel.instance.SyncSelectWeaponFromUUID(customizations[weaponType].ToString());
			}
		}
		
		while(MonsterShopModel.instance.MonsterSynced == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if(customizations.ContainsKey("Mount"))
		{
			MonsterShopModel.instance.SyncSelectMonsterFromUUID(customizations["Mount"].ToString());
		}
		
		while(PlayerCustomizationModel.instance.Synced == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if(customizations.ContainsKey("CharacterCustomization"))
		{
			PlayerCustomizationModel.instance.SyncSelectCustomization(int.Parse(customizations["CharacterCustomization"].ToString()));
		}
	}
	
	private void CheckIsLoadingScene()
	{
		bool is_loading_scene = false;
		// The loading scene is recognised by the absence of an object named GameModel.
		if(GameObject.Find("GameModel") == null)
		{
			is_loading_scene = true;
		}
		isLoadingScene = is_loading_scene;
	}
	
	public static bool IsNewGame()
	{
		return creatingNewGame;
	}
	
	public void ShowBusySpin()
	{
		// Calls must be balanced: two shows and one stop leave a count of 1, and the spinner stays
		// visible.
		busySpinCount++;
		UpdateBusySpin();
	}
	
	public void StopBusySpin()
	{
		busySpinCount--;
		UpdateBusySpin();
	}
	
	private bool isShowingBusySpinForDuration;
	public void ShowBusySpinForDuration(float iDuration)
	{
		// While a timed spin is running, further calls do nothing, whatever their duration.
		if(isShowingBusySpinForDuration)
		{
			return;
		}
		isShowingBusySpinForDuration = true;
		StartCoroutine(ShowBusySpinForDurationAction(iDuration));
	}
	
	private IEnumerator ShowBusySpinForDurationAction(float iDuration)
	{
		busySpinGO.SetActive(true);
		
		yield return new WaitForSeconds(iDuration);
		
		isShowingBusySpinForDuration = false;
		// Once the time is up, the counted spin decides visibility, so an unmatched ShowBusySpin
		// keeps the spinner shown.
		UpdateBusySpin();
	}
	
	private void UpdateBusySpin()
	{
		if(busySpinCount > 0)
		{
			busySpinGO.SetActive(true);
		}
		else
		{
			if(isShowingBusySpinForDuration == false)
			{
				busySpinGO.SetActive(false);
			}
		}
	}
	
	public void SetPanelToFrontOfLoadingModel(Transform iPanelTransform)
	{
		if(iPanelTransform != null)
		{
			Vector3 tempPosition = iPanelTransform.position;
			// Shifts the panel 20 units towards negative z from wherever it is; a null transform
			// is ignored.
			tempPosition.z += -20f;
			iPanelTransform.position = tempPosition;
		}
	}
	
	public void DoneLoadingGame()
	{
		// Follows the HUD in x and y, keeps its own z, and points both dark screen buttons at the
		// HUD camera.
		theTransform.position = new Vector3(HUD.instance.transform.position.x, HUD.instance.transform.position.y, theTransform.position.z);
		darkScreenButton1.viewCamera = HUD.instance.hudCamera;
		darkScreenButton2.viewCamera = HUD.instance.hudCamera;
	}
	
	public void DoneSyncingGame()
	{

		if(GameModel.isTestMode)
		{
			Debug.Log("Game Done Syncing for:"+PlayerCustomizationModel.instance.currentCharacterCustomization);
		}
		// Hiding the splash is deferred by 0.1 s, so it happens after the state switch below.
		StartCoroutine(HideLoadingModelSoon());
		
		if(PlayerModel.instance.forceAccountCreation)
		{
			PanelModel.instance.CreateAccountCreatePanel((int)AccountPanelType.ForceRegister);
		}
		
		
		// For example, 30 league points with BlueBattlePointsTut unfinished opens the map; 31
		// points, or a finished tutorial, opens the town and loads it.
		if(PlayerModel.instance.leaguePoints <= 30 && (!TutorialModel.instance.IsTutorialComplete(BattleTutorial.BlueBattlePointsTut)))
		{
			GameController.instance.SwitchTo(GameState.Map);
		}
		else
		{
			GameController.instance.SwitchTo(GameState.Town);
			TownManager.instance.LoadTown();
		}
		
		TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial0);
		// ReloadTown runs whenever a TownManager exists, including right after LoadTown above.
		if(TownManager.instance != null)
		{
			TownManager.instance.ReloadTown();
		}
		
	}
	
	private IEnumerator HideLoadingModelSoon()
	{
		yield return new WaitForSeconds(0.1f);
		
		Destroy(splashGO);
		busySpinGO.SetActive(false);
		// Frees assets no longer referenced once the splash is gone; listeners are told the game
		// is synced only after this.
		Resources.UnloadUnusedAssets();
		
		if(gameSyncedDelegate != null)
		{
			gameSyncedDelegate();
		}
	}
	
	public AlertPanelScript ShowAlertPanel(string iTitle, string iDescription, AlertPanelScript.YesButtonDelegate iYesButtonDelegate, AlertPanelScript.CloseButtonDelegate iCloseButtonDelegate)
	{
		AlertPanelScript alertPanelScript = PanelModel.instance.CreateAlertPanel(iYesButtonDelegate, iCloseButtonDelegate, iTitle, iDescription);
		SetPanelToFrontOfLoadingModel(alertPanelScript.transform);
		return alertPanelScript;
	}
	
	public void ShowUpdateGamePanel(string iLatestVersion)
	{
		StartCoroutine(ShowUpdateGamePanelSoon(iLatestVersion));
	}
	
	private IEnumerator ShowUpdateGamePanelSoon(string iLatestVersion)
	{
		while(LoadingModel.isPlaySceneLoaded == false)
		{
			yield return new WaitForSeconds(1f);
		}
		
		string title = LocalizationModel.instance.GetLocalizedString("NEW_UPDATE");
		string description = "NEW_UPDATE_DESC";
		string yestButtonText = "UPDATE";
		// An empty version leaves the title as is; "1.2" appends " (v1.2)" to the localized
		// NEW_UPDATE text.
		if(iLatestVersion.Length >= 1)
		{			
			title += " (v" + iLatestVersion + ")";
		}
		
		AlertPanelScript alertPanelScript = PanelModel.instance.CreateAlertPanel(UpdateGameYesButtonHandler, null ,title, description);
		// The panel cannot be closed and gets an opaque white background, so Update is the only
		// action left.
		alertPanelScript.MakePanelNotClosable();
		alertPanelScript.darkBackgroundImage.color = new Color(1f, 1f, 1f, 1f);
		alertPanelScript.yesButtonText.Text = yestButtonText;
		SetPanelToFrontOfLoadingModel(alertPanelScript.transform);
	}
	
	
	private void UpdateGameYesButtonHandler(PanelScript iPanelScript)
	{		
		// The update button opens the store page through the rate-game call.
		AdsModel.instance.ShowRateGamePage();
	}
	
	public void ShowReconnectPanel()
	{
		StartCoroutine(ShowReconnectPanelAction());
	}
	
	private IEnumerator ShowReconnectPanelAction()
	{
		// PanelModel can be missing right after a scene load, so this checks again every second.
		while(PanelModel.instance == null)
		{
			yield return new WaitForSeconds(1f);
		}
		
		// Only one reconnect panel shows at a time; the flag clears when its Yes button is
		// pressed.
		if(isReconnectPanelShowing == false)
		{
			isReconnectPanelShowing = true;
			
			Transform panelTransform = PanelModel.instance.CreateDisconnectedPanel(ReconnectYesButtonHandler).transform;
			SetPanelToFrontOfLoadingModel(panelTransform);
		}
	}
	
	private void ReconnectYesButtonHandler(PanelScript iPanelScript)
	{
		isReconnectPanelShowing = false;
		Destroy(iPanelScript.gameObject);
		
		// Reconnecting restarts everything through a fresh LoadingScene load.
		ResetGame();
	}
	
	public void ResetGame()
	{
		if(GameModel.isTestMode)
		{
			Debug.Log("resetting the game!!");
		}
		GameObject darkPanelPrefabGO = Resources.Load("Prefabs/DarkScreenPanelPrefab") as GameObject;
		PanelModel.instance.CreatePanel(darkPanelPrefabGO);
		Destroy(LoadingSceneGO);
		
		if(ThiefModel.allThieves != null)
		{
			// allThieves is static, so without this it would carry over into the next load.
			ThiefModel.allThieves.Clear();
		}
		
		Application.LoadLevel("LoadingScene");
	}
	
	private void SendAllCrashReports()
	{
	}
	
	private void OnSuccessfulCrashReport(Dictionary<string, object> iResult, object iSenderID)
	{
		// The sender ID must be the CrashReport that was sent; it is removed once the server
		// accepts it.
		CrashReport report = (CrashReport)iSenderID;
		report.Remove();
	}
}
