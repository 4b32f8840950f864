using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Puts the player in a race room. A race against bots only (a single player stage, a thief,
/// a dungeon wave) runs offline at once. A multiplayer race connects to Photon, joins a room of
/// its kind (or makes one), waits in the lobby for other players, then the master client fills
/// the empty places with bots and starts the race for everyone in the room.
/// </summary>
public class RoomController : Photon.MonoBehaviour
{
	public static RoomController instance;

	private const int playersPerRoom = 4;
	// Seconds the lobby waits for other players before bots take the empty places.
	private const float lobbyWaitTime = 5f;
	// A random stage (league and friendly races) is this many pieces long.
	private const int randomStageLength = 5;

	// The room properties others look for: the kind of race and its stage.
	private const string RACE_TYPE_PROPERTY = "rt";
	private const string STAGE_PROPERTY = "st";
	private const string FRIEND_ROOM_PREFIX = "friend_";

	private static readonly string[] botNames = {
		"Tuck", "Vego", "Cliff", "Brute", "Spenny", "Rocco", "Pip", "Mako", "Zed", "Lola", "Bix", "Nora"
	};

	/// <summary>
	/// True when the campaign room being joined was looked for by theme (any campaign room),
	/// because the last campaign race found no other players on its own stage.
	/// </summary>
	public bool wasTryingToJoinCampaignTheme { get; private set; }

	private bool failedToFindOtherCampaignPlayers;
	private bool isJoiningRoom;
	// Between a LeaveRoom and the arrival back on the master server, where rooms are joined.
	private bool isLeavingRoom;
	private int botNameIndex;

	void Awake()
	{
		instance = this;
		botNameIndex = Random.Range(0, botNames.Length);
	}

	void Start()
	{
		PhotonController.instance.onConnectToPhotonSuccessful += ConnectedToPhotonHandler;
		PhotonController.instance.onConnectToPhotonFailed += ConnectToPhotonFailedHandler;
	}

	/// <summary>
	/// A name for the next bot: a racer's name and a number, as players' names look.
	/// </summary>
	public string GetNextBotName()
	{
		botNameIndex = (botNameIndex + 1) % botNames.Length;
		return botNames[botNameIndex] + Random.Range(10, 100);
	}

	public void SetFailedToFindOtherCampaignPlayers(bool iFailed)
	{
		failedToFindOtherCampaignPlayers = iFailed;
	}

	/// <summary>
	/// Starts the race of iRaceSettings (GameController.currentRaceSettings).
	/// </summary>
	public void JoinRace(GameController.RaceSettings iRaceSettings)
	{
		CancelInvoke("FillRoomAndStartRace");
		RaceController.instance.ClearAllCharacterRaceInfo();
		Lobby.instance.ClearLobby();

		if (IsOfflineRace(iRaceSettings.type))
		{
			isJoiningRoom = false;
			// Offline mode cannot start while connected.
			if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
			{
				PhotonNetwork.Disconnect();
			}
			StartRace(new RuleSet((int)iRaceSettings.parameters[RaceSettingsParams.stage]), true);
			return;
		}

		isJoiningRoom = true;
		wasTryingToJoinCampaignTheme = false;
		Lobby.instance.ShowLobby();
		if (PhotonNetwork.offlineMode)
		{
			PhotonNetwork.offlineMode = false;
		}

		if (PhotonNetwork.inRoom)
		{
			// Back on the master server, ConnectedToPhotonHandler joins the new room.
			PhotonNetwork.LeaveRoom();
		}
		else if (PhotonNetwork.connected && !isLeavingRoom)
		{
			JoinRoomForRace();
		}
		else if (!PhotonNetwork.connected && !PhotonNetwork.connecting)
		{
			PhotonController.instance.Connect();
		}
	}

	/// <summary>
	/// Leaves the lobby or the race room.
	/// </summary>
	public void LeaveRace()
	{
		isJoiningRoom = false;
		CancelInvoke("FillRoomAndStartRace");
		Lobby.instance.ClearLobby();
		Lobby.instance.HideLobby();
		if (PhotonNetwork.inRoom)
		{
			isLeavingRoom = true;
			PhotonNetwork.LeaveRoom();
		}
		if (GameController.currentGameState != GameState.SinglePlayerRace &&
			GameController.currentGameState != GameState.MultiPlayerRace)
		{
			// Only the lobby was showing: the race is given up before it started.
			GameController.currentRaceSettings = null;
		}
	}

	private static bool IsOfflineRace(RaceType iRaceType)
	{
		return iRaceType == RaceType.StageSinglePlayer || iRaceType == RaceType.Thief || iRaceType == RaceType.Dungeon;
	}

	private void ConnectedToPhotonHandler()
	{
		isLeavingRoom = false;
		if (isJoiningRoom && !PhotonNetwork.offlineMode && !PhotonNetwork.inRoom)
		{
			JoinRoomForRace();
		}
	}

	private void ConnectToPhotonFailedHandler(int iErrorCode, string iErrorMessage)
	{
		if (!isJoiningRoom)
		{
			return;
		}
		LeaveRace();
		PanelModel.instance.CreateAlertPanel(LocalizationModel.instance.GetLocalizedString("DISCONNECT").ToUpper(),
			LocalizationModel.instance.GetLocalizedString("RACE_DISCONNECT"));
	}

	private void JoinRoomForRace()
	{
		GameController.RaceSettings raceSettings = GameController.currentRaceSettings;
		if (raceSettings.type == RaceType.Friend)
		{
			if (raceSettings.parameters.ContainsKey(RaceSettingsParams.friendName))
			{
				PhotonNetwork.JoinRoom(FRIEND_ROOM_PREFIX + ((string)raceSettings.parameters[RaceSettingsParams.friendName]).ToLower());
			}
			else
			{
				CreateFriendRoom();
			}
			return;
		}

		Hashtable expectedProperties = new Hashtable();
		expectedProperties[RACE_TYPE_PROPERTY] = (int)raceSettings.type;
		if (raceSettings.type == RaceType.Campaign && failedToFindOtherCampaignPlayers)
		{
			wasTryingToJoinCampaignTheme = true;
		}
		else if (raceSettings.parameters.ContainsKey(RaceSettingsParams.stage))
		{
			expectedProperties[STAGE_PROPERTY] = (int)raceSettings.parameters[RaceSettingsParams.stage];
		}
		PhotonNetwork.JoinRandomRoom(expectedProperties, (byte)playersPerRoom);
	}

	private void CreateFriendRoom()
	{
		PhotonNetwork.CreateRoom(FRIEND_ROOM_PREFIX + PlayerModel.instance.loginName, false, true, playersPerRoom);
	}

	// Photon: no open room of this kind.
	private void OnPhotonRandomJoinFailed()
	{
		if (!isJoiningRoom)
		{
			return;
		}
		GameController.RaceSettings raceSettings = GameController.currentRaceSettings;
		Hashtable roomProperties = new Hashtable();
		roomProperties[RACE_TYPE_PROPERTY] = (int)raceSettings.type;
		if (raceSettings.parameters.ContainsKey(RaceSettingsParams.stage))
		{
			roomProperties[STAGE_PROPERTY] = (int)raceSettings.parameters[RaceSettingsParams.stage];
		}
		PhotonNetwork.CreateRoom(null, true, true, playersPerRoom, roomProperties, new string[] { RACE_TYPE_PROPERTY, STAGE_PROPERTY });
	}

	// Photon: the friend's room is not open (any more); the player opens one for friends instead.
	private void OnPhotonJoinRoomFailed()
	{
		if (!isJoiningRoom)
		{
			return;
		}
		CreateFriendRoom();
	}

	private void OnJoinedRoom()
	{
		if (!isJoiningRoom)
		{
			return;
		}
		isJoiningRoom = false;

		CharacterRaceInfo playerCharacterRaceInfo = RaceController.instance.CreatePlayerCharacterRaceInfo();
		Lobby.instance.AddLobbyCharacter(playerCharacterRaceInfo, true);

		if (PhotonNetwork.isMasterClient)
		{
			Lobby.instance.SetTimeBeforeRace(lobbyWaitTime);
			Invoke("FillRoomAndStartRace", lobbyWaitTime);
		}
	}

	/// <summary>
	/// Run by the master client when the lobby time is up: bots take the empty places, the room
	/// closes and every racer in it starts the race on the same stage.
	/// </summary>
	private void FillRoomAndStartRace()
	{
		if (!PhotonNetwork.inRoom || GameController.currentRaceSettings == null)
		{
			return;
		}
		GameController.RaceSettings raceSettings = GameController.currentRaceSettings;

		int emptyPlaces = playersPerRoom - PhotonNetwork.room.playerCount;
		for (int i = 0; i < emptyPlaces; i++)
		{
			CharacterRaceInfo botCharacterRaceInfo;
			if (raceSettings.type == RaceType.Campaign || raceSettings.type == RaceType.CampaignBoss)
			{
				botCharacterRaceInfo = CharacterRaceInfo.CreateCampaignBotCharacterRaceInfo((int)raceSettings.parameters[RaceSettingsParams.stage], i);
			}
			else
			{
				botCharacterRaceInfo = CharacterRaceInfo.CreateBotCharacterRaceInfo(raceSettings.type, i);
			}
			RaceController.instance.AddCharacterRaceInfo(botCharacterRaceInfo);
			Lobby.instance.AddLobbyCharacter(botCharacterRaceInfo, false);
		}
		PhotonNetwork.room.open = false;

		RuleSet ruleSet;
		if (raceSettings.parameters.ContainsKey(RaceSettingsParams.stage))
		{
			ruleSet = new RuleSet((int)raceSettings.parameters[RaceSettingsParams.stage]);
		}
		else
		{
			ThemeID theme = (ThemeID)Random.Range(0, System.Enum.GetValues(typeof(ThemeID)).Length);
			int level = CharacterRaceInfo.GetExpectedPlayerLevelByLeaguePoints(PlayerModel.instance.leaguePoints);
			ruleSet = new RuleSet(theme, Random.Range(0, int.MaxValue), randomStageLength, level);
		}
		photonView.RPC("StartRoomRace", PhotonTargets.All, ruleSet.setStage, ruleSet.setStageNumber,
			(int)ruleSet.rndTheme, ruleSet.rndSeed, ruleSet.rndLength, ruleSet.rndLevel);
	}

	[RPC] public void StartRoomRace(bool iSetStage, int iSetStageNumber, int iTheme, int iSeed, int iLength, int iLevel)
	{
		RuleSet ruleSet = iSetStage ? new RuleSet(iSetStageNumber) : new RuleSet((ThemeID)iTheme, iSeed, iLength, iLevel);
		StartRace(ruleSet, false);
	}

	private void StartRace(RuleSet iRuleSet, bool iSinglePlayer)
	{
		Lobby.instance.HideLobby();
		RaceController.instance.CleanUpRace();
		RaceController.instance.InitializeNewRace(iRuleSet, iSinglePlayer);
		StatsBar.instance.MoveStatsBarOut();
		RaceHUD.instance.ShowRaceHUD();
		FriendsPanel.instance.MovePanelOffScreen();
	}
}
