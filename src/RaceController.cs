/*
 * Runs one race in a Photon-networked Unity scene: it loads the stage, spawns the local player's
 * networked character and any bots, and waits until every player has reported the level loaded.
 * The master client then evens out speeds and broadcasts a countdown timestamp that all clients
 * share. Update drives the countdown cues and the start from PhotonNetwork.time. After the first
 * finish time is reported, a shared deadline teleports everyone still running to the finish line.
 * Finish times, podium slots and the character lists are per-race state created by CleanUpRace,
 * which has to have run before a race starts because the registration, loading and speed code use
 * those collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class RaceController : Photon.MonoBehaviour {
	/// <summary>
	/// Seconds added to the master's countdown timestamp to get raceStartTime. For example, a
	/// countdown RPC sent at 100.0 gives a start at 103.75.
	/// </summary>
	private const double countDownTime = 3.75;
	/// <summary>
	/// Seconds between the first reported finish and the forced teleport of every character that
	/// has not crossed yet.
	/// </summary>
	private const double timeBeforeTeleport = 12.0; 
	/// <summary>
	/// Race size. It sets the three bots spawned in single player (playersPerRace - 1), the podium
	/// slots 1..4 searched in SetPodiumPosition and the length of the countdown cue flags.
	/// </summary>
	private const int playersPerRace = 4;
	private const float zBetweenCharacters = 0.5f;

	// maximum difference in speed/acceleration between slowest and fastest players is 2/4
	private const float topSpeedMax = 18.5f;
	/// <summary>
	/// Floor of the normalized top speed. The slowest character is mapped here and every other one
	/// ends up at most 2 above it, which is the width between this and topSpeedMax.
	/// </summary>
	private const float topSpeedMin = 16.5f;
	/// <summary>
	/// Acceleration counterpart of the speed bounds; the normalized values stay within the 4-wide
	/// band ending here.
	/// </summary>
	private const float topAccelerationMax = 20f;
	/// <summary>
	/// Floor the slowest character's acceleration is mapped to.
	/// </summary>
	private const float topAccelerationMin = 16f;
	
	/// <summary>
	/// Set in Awake; other objects reach the controller through this static field.
	/// </summary>
	public static RaceController instance;
	/// <summary>
	/// Set by CreateNetworkCharacter and cleared when that character unregisters. Update, the speed
	/// normalization and StartCountdown dereference it.
	/// </summary>
	public CharacterDirector localPlayerDirector { get; private set;}	
	public GameObject countDownLWFPrefab;
	public GameObject waveNumberPrefab;
	public GameObject flagbotPrefab;

	public RaceState currentRaceState { get; private set; }
	public RuleSet currentRuleSet { get; private set; }	
	public List<GameObject> allRagdolls { get; private set; }	
	/// <summary>
	/// Photon viewID to finish timestamp plus a small distance offset. Only the first report per
	/// view is kept, and its Count is read as the local player's finishing place.
	/// </summary>
	public Dictionary<int, double> finishTimes;	

	/// <summary>
	/// Per-character race descriptions. In multiplayer the master spawns a bot for each entry
	/// flagged isBot; in single player the bot entries are appended here as they are created.
	/// </summary>
	public List<CharacterRaceInfo> allCharacterRaceInfo = new List<CharacterRaceInfo>();

	/// <summary>
	/// IDs of Photon players that have reported the level loaded; CheckIfStartRace compares its
	/// count with the room's player count.
	/// </summary>
	private List<int> playerLoadedLevelList;
	private double raceStartTime;
	private double teleportTime;
	private int racePosition;
	private bool isSinglePlayer;
	private CountdownLWFSprite countdownLWF;
	private DungeonWaveNumberScript dungeonWave;
	/// <summary>
	/// Spawn slot index for the next bot, so successive bots are spaced along x; reset by
	/// CleanUpRace.
	/// </summary>
	private int botsCreated;
	/// <summary>
	/// Podium place (1..4) to the viewID standing there; used to detect two characters claiming the
	/// same place.
	/// </summary>
	private Dictionary<int, int> playersOnPodium;
	/// <summary>
	/// Indices 3, 2 and 1 flag the number cues and index 0 flags GO, so each cue fires at most once
	/// per race; the array is recreated in CleanUpRace.
	/// </summary>
	private bool[] countdownLWFPlayed = new bool[4];
	private bool wonThiefRace;
	private bool wonDungeonRace;
	private FlagbotLWFScript startBot;
	private FlagbotLWFScript endBot;
	
	// Characters currently in the race.
	// CharacterState is basically a reformatted CharacterDirector for non GameObjects
	public List<CharacterState> characterList { get; private set; }

	// Returns the friendly character director based on Photon viewID 
	public Dictionary<int, CharacterDirector> playerList { get; private set; }

	/// <summary>
	/// Spacing between spawn slots: each slot index moves the spawn point 3 units left of x = 3.
	/// </summary>
	private Vector3 startingPositionOffset = new Vector3(-3f, 0f, 0f);
	/// <summary>
	/// Latch set when TeleportToFinish runs, so it runs once per race and CrossFinishLine stops
	/// sending reports afterwards.
	/// </summary>
	public bool teleportCalled { get; private set; }
		
	/// <summary>
	/// Besides setting the singleton and initial state, builds the countdown sprite once and
	/// attaches it to a camera, so it reuses the same object across races.
	/// </summary>
	private void Awake() {
		instance = this;
		currentRaceState = RaceState.WaitingForRace;
		allRagdolls = new List<GameObject>();
		CharacterRagdoll.InitializeRagdolls();

		GameObject raceCountdownGO = Instantiate(countDownLWFPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		if (raceCountdownGO != null) {
			// Indexes the second entry of Camera.allCameras, so at least two enabled cameras must
			// exist when Awake runs.
			raceCountdownGO.transform.parent = Camera.allCameras[1].transform;
			raceCountdownGO.transform.localPosition = new Vector3(0, 2, 0);
			countdownLWF = raceCountdownGO.GetComponent<CountdownLWFSprite>();
		}
	}
		
	/// <summary>
	/// Countdown cues are scheduled purely from the shared Photon clock, so all clients show them
	/// at the same network time regardless of frame rate.
	/// </summary>
	private void Update() {
		if (currentRaceState == RaceState.CountingDown) {
			double timeSinceEpoch = PhotonNetwork.time;
			// Cues are timed against a point 0.3 s before the real start. With raceStartTime
			// 103.75 this is 103.45.
			double actualTimeWithAnimationOffset = raceStartTime - 0.3f;
			// Cue windows for that example: "3" in [100.45, 101.45), "2" in [101.45, 102.45), "1"
			// in [102.45, 102.95) and GO from 103.45. If no frame lands inside a window, that cue
			// is not shown, and the flag keeps a cue from repeating.
			if (!countdownLWFPlayed[3] && timeSinceEpoch < actualTimeWithAnimationOffset - 2.0f && timeSinceEpoch >= actualTimeWithAnimationOffset - 3.0f) {
				countdownLWF.PlayAnimation(CountdownLWFSprite.CountDownEnum.CountDown3);
				countdownLWFPlayed[3] = true;
				SoundController.instance.PlaySound(SoundEnum.CountdownBeep);
			}
			if (!countdownLWFPlayed[2] && timeSinceEpoch < actualTimeWithAnimationOffset - 1.0f && timeSinceEpoch >= actualTimeWithAnimationOffset - 2.0f) {
				countdownLWF.PlayAnimation(CountdownLWFSprite.CountDownEnum.CountDown2);
				countdownLWFPlayed[2] = true;
				SoundController.instance.PlaySound(SoundEnum.CountdownBeep);
			}
			if (!countdownLWFPlayed[1] && timeSinceEpoch < actualTimeWithAnimationOffset - 0.5f && timeSinceEpoch >= actualTimeWithAnimationOffset - 1.0f) {
				countdownLWF.PlayAnimation(CountdownLWFSprite.CountDownEnum.CountDown1);
				countdownLWFPlayed[1] = true;
				SoundController.instance.PlaySound(SoundEnum.CountdownBeep);
			}
			// At GO the start flagbot waves and drops 7.5 units over 0.4 s. The countdown boost is
			// enabled only for characters this client owns, since each owner drives its own
			// characters.
			if (!countdownLWFPlayed[0] && timeSinceEpoch >= actualTimeWithAnimationOffset) {
				countdownLWF.PlayAnimation(CountdownLWFSprite.CountDownEnum.CountDownGO);
				countdownLWFPlayed[0] = true;
				SoundController.instance.PlaySound(SoundEnum.StartRace);
				startBot.PlayAnimation(FlagbotLWFScript.FlagbotEnum.StartWave, false);
				startBot.gameObject.MoveBy(Vector3.down * 7.5f, .4f);
				foreach (CharacterState c in characterList) {
					if (c.photonView.isMine) {
						c.characterDirector.EnableCountDownBoost();
					}
				}
			}
			// StartRace switches the state to Racing, so this block runs once; the boost enabled
			// at GO is turned off at the real start.
			if (timeSinceEpoch >= raceStartTime) {
				StartRace();
				foreach (CharacterState c in characterList) {
					if (c.photonView.isMine) {
						c.characterDirector.EnableCountDownBoost(false);
					}
				}
				HideDungeonWaveNumber();
			} 
		}

		// Shows the seconds left before the forced teleport, rounded up. With teleportTime 115 and
		// a current time of 107.2 the display is ceil(7.8) = 8. Once the local player has crossed,
		// it shows 0.
		if (!teleportCalled && teleportTime > 0.0) {
			if (localPlayerDirector.characterState.hasCrossedFinishLine) {
				RaceHUD.instance.endRaceTimer.SetTime(0);
			} else {
				RaceHUD.instance.endRaceTimer.SetTime(Mathf.CeilToInt((float)(-(PhotonNetwork.time - teleportTime))));
			}
		}

		// When the shared deadline passes, the latch is set before teleporting so later frames
		// skip this.
		if (!teleportCalled && teleportTime > 0.0 && PhotonNetwork.time >= teleportTime) {
			RaceHUD.instance.endRaceTimer.SetTime(0);
			teleportCalled = true;
			TeleportToFinish();
		}
	}
	
	public void ClearAllCharacterRaceInfo() {
		allCharacterRaceInfo.Clear();
	}
	
	/// <summary>
	/// Entries are matched by loginName, not by reference, so a different object with the same
	/// login name still removes the stored entry.
	/// </summary>
	public void RemoveCharacterRaceInfo(CharacterRaceInfo iCharacterRaceInfo) {
		for (int i = 0; i < allCharacterRaceInfo.Count; ++i) {
			if (allCharacterRaceInfo[i].loginName == iCharacterRaceInfo.loginName) {
				allCharacterRaceInfo.Remove(allCharacterRaceInfo[i]);
			}
		}
	}
	
	// desktop race start, not from server 
	public void InitializeNewRace(RuleSet ruleSet, bool isSinglePlayer = false) {
		// Order matters: the stage is loaded before characters are spawned so the spawn raycasts
		// can find its ground, and the flagbots are placed from the loaded stage's camera
		// transforms.
		this.isSinglePlayer = isSinglePlayer;
		currentRuleSet = ruleSet;
		currentRaceState = RaceState.WaitingForRace;


		// Single player switches Photon to offline mode, so RPCs and network instantiation run
		// locally without a room.
		if (isSinglePlayer) {
			PhotonNetwork.offlineMode = true;
			currentRaceState = RaceState.LoadingLevel;
			if (ruleSet.setStage) {
				StageController.instance.LoadSetStage(ruleSet.setStageNumber);
			} else {
				// The random-stage seed is taken from frame and time counters so repeated offline
				// races differ. The multiplayer branch uses ruleSet.rndSeed instead so every
				// client builds the same stage.
				int stageSeed = Time.frameCount + (int)Time.time + Time.renderedFrameCount;
				StageParameter parameters = new StageParameter(ruleSet.rndTheme, stageSeed, ruleSet.rndLength, ruleSet.rndLevel);
				StageController.instance.LoadRandomStage(parameters);
			}

			currentRaceState = RaceState.LoadingCharacters;
			CreateNetworkCharacter();
			// Fills the remaining three slots with bots whose race info depends on the race type;
			// each info is stored and then spawned.
			for (int i = 0; i < playersPerRace - 1; i++) {
				RaceType raceType = GameController.currentRaceSettings.type;
				CharacterRaceInfo characterRaceInfo = null;
				if (raceType == RaceType.Dungeon) {
					characterRaceInfo = DungeonModel.instance.GetDungeonCharacterRaceInfo(currentRuleSet, i);
					ShowDungeonWaveNumber(ruleSet.setStageNumber);
				} else if (raceType == RaceType.Thief) {
					characterRaceInfo = CharacterRaceInfo.CreateBotCharacterRaceInfo(GameController.currentRaceSettings.type, i);
				} else if (raceType == RaceType.StageSinglePlayer) {
					int stage = (int)GameController.currentRaceSettings.parameters[RaceSettingsParams.stage];
					characterRaceInfo = CharacterRaceInfo.CreateCampaignBotCharacterRaceInfo(stage, i);
				} else {
					Debug.LogError("Unexpected race type:" + raceType);
				}
				AddCharacterRaceInfo(characterRaceInfo);
				CreateNetworkBot(characterRaceInfo);
			}

			// Runs after all characters exist so the speed spread covers everyone; offline, this
			// client acts as master, so the method does not return early.
			MasterClientSetTopSpeedAndAcceleration();
			if (GameModel.isTestMode) {
				Debug.Log("Single player level and characters loaded, call start timer rpc");
			}
			
			InitializeFlagbots(StageController.instance.currentStage);
			// With no peers to wait for, the countdown starts immediately from the current Photon
			// time.
			photonView.RPC("StartCountdown", PhotonTargets.All, new object[] { PhotonNetwork.time });
			
		} else { // if not a singleplayer race, wait until the other players load the level before starting the countdown

			currentRaceState = RaceState.LoadingLevel;
			if (ruleSet.setStage) {
				StageController.instance.LoadSetStage(ruleSet.setStageNumber);
			} else {
				StageParameter parameters = new StageParameter(
					ruleSet.rndTheme, ruleSet.rndSeed, ruleSet.rndLength, ruleSet.rndLevel);
				StageController.instance.LoadRandomStage(parameters);
			}
			
			currentRaceState = RaceState.LoadingCharacters;
			CreateNetworkCharacter();
			
			// Only the master spawns bots, as room-owned scene objects, so each bot exists once in
			// the room rather than once per client.
			if (PhotonNetwork.isMasterClient) {
				for (int i = 0; i < allCharacterRaceInfo.Count; ++i) {
					if (allCharacterRaceInfo[i].isBot == true) {
						CreateNetworkBot(allCharacterRaceInfo[i]);
					}
				}
			}

			InitializeFlagbots(StageController.instance.currentStage);
			// Sent to All, including this client, so its own ID is counted in
			// playerLoadedLevelList.
			photonView.RPC("ReportLevelLoaded", PhotonTargets.All);
			// Starts the polling loop that waits for all players before the master starts the
			// countdown.
			CheckIfStartRace();
			if (GameController.currentRaceSettings.type == RaceType.Campaign) {
				//we need to verify how many slot we currently have for our campaign theme, else we continue to pin other player endlessly
				int numberOfEmptySlots = 0;
				for (int i = 0; i < allCharacterRaceInfo.Count; ++i) {
					if (allCharacterRaceInfo[i].isBot == true) {
						numberOfEmptySlots += 1;
					}
				}
				// Three or more bot entries in a four-player race means no other campaign player
				// was found. Otherwise the flag is cleared only when the client was not trying to
				// join a campaign theme.
				if (numberOfEmptySlots >= playersPerRace - 1) {
					RoomController.instance.SetFailedToFindOtherCampaignPlayers(true);
				} else if (RoomController.instance.wasTryingToJoinCampaignTheme == false) {
					RoomController.instance.SetFailedToFindOtherCampaignPlayers(false);
				}
			}
		}
		GameController.instance.StopTownMusic();
	}

	/// <summary>
	/// The two flagbots are created once and reused across races; each race only reactivates them,
	/// moves them and resets their idle animation.
	/// </summary>
	private void InitializeFlagbots(Stage stage) {
		if (startBot == null) {
			GameObject botGO = Instantiate(flagbotPrefab) as GameObject;
			startBot = botGO.GetComponent<FlagbotLWFScript>();
		}
		startBot.gameObject.SetActive(true);
		// Start bot sits 24 units left and 6.5 up from the stage's second camera zoom transform,
		// so the stage needs at least two of them.
		startBot.transform.position = 
			stage.cameraZoomTransforms[1].transform.position + Vector3.left * 24f + Vector3.up * 6.5f;
		startBot.PlayAnimation(FlagbotLWFScript.FlagbotEnum.StartWait);

		if (endBot == null) {
			GameObject botGO = Instantiate(flagbotPrefab) as GameObject;
			endBot = botGO.GetComponent<FlagbotLWFScript>();
		}
		endBot.gameObject.SetActive(true);
		// End bot is placed relative to the second-to-last zoom transform, offset 1 right, 2.4 up
		// and 1 forward.
		endBot.transform.position =
			stage.cameraZoomTransforms[stage.cameraZoomTransforms.Count - 2].transform.position + Vector3.right * 1f + Vector3.up * 2.4f + Vector3.forward;	
		endBot.PlayAnimation(FlagbotLWFScript.FlagbotEnum.EndWait);
	}

	// RPC to keep track of how many players have finished loading the level
	[RPC] public void ReportLevelLoaded(PhotonMessageInfo info) {
		// The list exists only after CleanUpRace has run; reports arriving before that are
		// dropped.
		if (playerLoadedLevelList != null) {
		    playerLoadedLevelList.Add(info.sender.ID);
		}
	}

	/// <summary>
	/// Spawn slot = total players plus bots, minus one for every Photon player with a lower ID.
	/// Offline that is 1 + 3 = 4, giving x = 3 - 3 * 3 = -6, behind the bots at x = 3, 0 and -3.
	/// With three online players, one lobby bot and two lower IDs, the slot is 2, giving x = 0.
	/// </summary>
	private void CreateNetworkCharacter() {
		object[] instantiationData = new object[] { 
			CreatePlayerCharacterRaceInfo().GetCharacterRaceInfoString() };
		
		// Offline races always add three bots to the count, matching the three bots spawned in
		// single player.
		int totalNumberOfBots = PhotonNetwork.offlineMode == true ? 3 : 0;
		foreach (LobbyCharacter lbplayer in Lobby.instance.allLobbyCharacters.Values) {
			if (lbplayer.isBot == true) {//I found a bot, add it to the number of bot count
				totalNumberOfBots += 1;
			}
		}
		
		int currentPlayerCount = PhotonNetwork.playerList.Length + totalNumberOfBots;
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			// for each photon player that is older than this player, keep going down the queue
			if (p.ID < PhotonNetwork.player.ID) { 
				currentPlayerCount--;
			}
		}

		Vector3 startingPosition = 3f * Vector3.right + startingPositionOffset * (currentPlayerCount - 1);
		Ray testRay = new Ray(startingPosition, Vector3.down);
		RaycastHit testRayHit;
		// Casts 5 units down from the slot and, on a hit, places the character 0.1 above the
		// ground; without a hit, the unsnapped point is used.
		Physics.Raycast(testRay, out testRayHit, 5f);
		if(testRayHit.collider != null) {
			startingPosition = testRayHit.point + Vector3.up * .1f;
		}
		
		// finally, create the actual player GameObject
		GameObject charGO = PhotonNetwork.Instantiate ("NetworkCharacter", startingPosition, Quaternion.identity, 0, instantiationData);
		localPlayerDirector = charGO.GetComponent<CharacterDirector>();

		// Ties this character's view to the player's login name through a custom Photon event.
		LinkLoginName(localPlayerDirector.photonView, PlayerModel.instance.loginName);
	}
	
	/// <summary>
	/// Collects the player's selected monster, equipped weapons and levels, academy levels and ring
	/// bonuses into one CharacterRaceInfo describing the local player.
	/// </summary>
	public CharacterRaceInfo CreatePlayerCharacterRaceInfo() {
		MonsterID monsterID = MonsterShopModel.instance.selectedMonster;
		MonsterInfo monsterInfo = MonsterShopModel.instance.GetMonsterInfo(monsterID);

		Dictionary<WeaponType, WeaponID> weaponIDByTypeDictionary = new Dictionary<WeaponType, WeaponID>();
		Dictionary<WeaponType, int> weaponLevelByTypeDictionary = new Dictionary<WeaponType, int>();
		// Iterates weapon types by integer from 0 through WeaponType.Back inclusive, so the enum
		// values up to Back must be contiguous.
		for (int i=0; i<=(int)WeaponType.Back; ++i) {
			WeaponID weaponID = WeaponShopModel.instance.GetSelectedWeapon((WeaponType)i);
			weaponIDByTypeDictionary[(WeaponType)i] = weaponID;
			weaponLevelByTypeDictionary[(WeaponType)i] = WeaponShopModel.instance.GetWeaponLevel(weaponID);
		}

		Dictionary<AcademyType, int> academyLevelByTypeDictionary = new Dictionary<AcademyType, int>();
		for (int i = 0; i < GHConst.ACADEMY_TYPE_COUNT; i++) {
			AcademyType academyType = (AcademyType)i;
			academyLevelByTypeDictionary[academyType] = AcademyModel.instance.GetAcademyLevel(academyType);
		}
		
		Dictionary<RingStatType, float> ringStatTypeFloatDictionary = new Dictionary<RingStatType, float>();
		for(int i=0; i<GHConst.RING_STATS_COUNT; ++i) {
			RingStatType ringStatType = (RingStatType)i;
			float ringStatBonus = PlayerModel.instance.GetRingBonus(ringStatType);
			// Only positive ring bonuses are stored, so stats without a bonus are absent from the
			// dictionary rather than present as zero.
			if (ringStatBonus > 0.0f) {
				ringStatTypeFloatDictionary[ringStatType] = ringStatBonus;
			}
		}
		
		// The display name is passed twice, the second time lowercased, and the bot flag is false.
		CharacterRaceInfo playerCharacterRaceInfo = new CharacterRaceInfo(PlayerModel.instance.displayName, PlayerModel.instance.displayName.ToLower(), 
			PlayerModel.instance.avatarID, PlayerModel.instance.leaguePoints,
			PlayerCustomizationModel.instance.currentCharacterCustomization, monsterID, monsterInfo.Evolution, monsterInfo.Level,
			monsterInfo.CurrentEvolutionStarRequired, false, weaponIDByTypeDictionary, weaponLevelByTypeDictionary,
			academyLevelByTypeDictionary, ringStatTypeFloatDictionary, PlayerModel.instance.countryCode, PlayerModel.instance.showFlag) { facebookID = FacebookModel.instance.facebookID };
		return playerCharacterRaceInfo;
	}
	
	public void AddCharacterRaceInfo(CharacterRaceInfo _CharacterRaceInfo) {
		allCharacterRaceInfo.Add(_CharacterRaceInfo);
	}
		
	/// <summary>
	/// Bots are spaced by botsCreated (slot 0 at x = 3, then 0, then -3) and snapped to the ground
	/// the same way as the player.
	/// </summary>
	private void CreateNetworkBot(CharacterRaceInfo _characterRaceInfo) {
		object[] instantiationData = new object[] { 
		_characterRaceInfo.GetCharacterRaceInfoString()};

		Vector3 startingPosition = 3f * Vector3.right + startingPositionOffset * botsCreated;
		Ray testRay = new Ray(startingPosition, Vector3.down);
		RaycastHit testRayHit;
		Physics.Raycast(testRay, out testRayHit, 5f);
		if(testRayHit.collider != null) {
			startingPosition = testRayHit.point + Vector3.up * .1f;
		}
		// finally, create the actual player GameObject
		GameObject charGO = PhotonNetwork.InstantiateSceneObject ("NetworkCharacterAI", startingPosition, Quaternion.identity, 0, instantiationData);
		
		// Gives the bot a random numeric name through the same event used for login names.
		LinkBot(charGO.GetPhotonView());
		botsCreated++;
	}

	// CharacterObjects actually register themselves into the race
	public void RegisterNetworkCharacter(CharacterDirector character) {
		if (characterList == null)
			Debug.LogError("characterList is null!!");
		if (character != null && !characterList.Contains(character.characterState))
			characterList.Add(character.characterState);
		if (character != null)
			playerList[character.photonView.viewID] = character;
	}

	/// <summary>
	/// The local player's director is cleared when its character leaves, and later code that reads
	/// localPlayerDirector depends on that.
	/// </summary>
	public void UnregisterNetworkCharacter(CharacterDirector character) {
		if (character != null) {
			characterList.Remove(character.characterState);
			if (character == localPlayerDirector)
				localPlayerDirector = null;
		}
	}

	// returns a GameObject in the race based on Photon viewID
	public GameObject GetCharacterGOByViewID(int viewID) {
		foreach(CharacterState character in characterList) {
			if (character.photonView.viewID == viewID)
				return character.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Drops a leaving player's load report so it no longer counts toward the room total.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		if (playerLoadedLevelList != null)
		    playerLoadedLevelList.Remove(otherPlayer.ID);
	}
		
	// checks whether everyone is loaded in to the level, and if the master client
	// hasn't called start countdown on its own 
	private void CheckIfStartRace() {
		if (PhotonNetwork.room == null || 
			currentRaceState == RaceState.CountingDown || 
			currentRaceState == RaceState.Racing ||
			currentRaceState == RaceState.PostRace) {
			return;
		}
		
		// The master waits until at least as many load reports as room players have arrived before
		// starting the countdown.
		if (PhotonNetwork.isMasterClient && playerLoadedLevelList.Count >= PhotonNetwork.room.playerCount) {
			MasterClientSetTopSpeedAndAcceleration();
			photonView.RPC("StartCountdown", PhotonTargets.All, new object[] { PhotonNetwork.time });
		} else {
			currentRaceState = RaceState.WaitingForCountdown;
			Invoke("CheckIfStartRace", 1f);
		}
	}
	
	/**
	 * The purpose of this method is to ensure each member of the race has the same top speed and acceleration values
	 * Why? So no player has an inherent advantage over the others based on monster, mounts or weapon used.
	 * Although the player characters all have the same top speed/acceleration during a race, their animation speed + boost speed is determined by their skills so the differences are still seen but less likely to skew
	 * results toward a character.
	 * */
	private void MasterClientSetTopSpeedAndAcceleration() {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		// find the max and min speed/accel

		float maxSpeed = localPlayerDirector.characterState.topSpeed;
		float minSpeed = localPlayerDirector.characterState.topSpeed;
		float maxAccel = localPlayerDirector.characterState.topAcceleration;
		float minAccel = localPlayerDirector.characterState.topAcceleration;
		foreach (CharacterState character in characterList) {
			if (character.topSpeed > maxSpeed) {
				maxSpeed = character.topSpeed;
			} else if (character.topSpeed < minSpeed) {
				minSpeed = character.topSpeed;
			}

			if (character.topAcceleration > maxAccel) {
				maxAccel = character.topAcceleration;
			} else if (character.topAcceleration < minAccel) {
				minAccel = character.topAcceleration;
			}

		}

		// each character's new top speed = topSpeedMin + 2 * (curSpeed - minSpeed)/(maxSpeed - minSpeed)
		if (maxSpeed - minSpeed <= 2f) {
			foreach (CharacterState character in characterList) {
				character.topSpeed = topSpeedMin + (character.topSpeed - minSpeed);
			}
		} else {
			foreach (CharacterState character in characterList) {
				character.topSpeed = topSpeedMin + 2f * (character.topSpeed - minSpeed)/(maxSpeed - minSpeed);
			}
		}
		
		// Same for acceleration with a band of 4: 10 and 20 become 16 and 20, while 18 and 21 are
		// shifted to 16 and 19.
		if (maxAccel - minAccel <= 4f) {
			foreach (CharacterState character in characterList) {
				character.topAcceleration = topAccelerationMin + (character.topAcceleration - minAccel);
			}
		} else { // newAccel = 16f + 4f * (curAccel - minAccel)/(maxAccel - minAccel)
			foreach (CharacterState character in characterList) {
				character.topAcceleration = topAccelerationMin + 4f * (character.topAcceleration - minAccel)/(maxAccel - minAccel);
			}
		}

		// Each character's values are sent through its own view to all clients, so every copy of
		// that character races with the master's values.
		foreach (CharacterState character in characterList) {
			character.photonView.RPC ("SetTopSpeedAndAcceleration", PhotonTargets.All, 
			                           character.topSpeed, character.topAcceleration);
		}
	}	

	// run by master client to assure synced clocks
	[RPC] public void StartCountdown(double timestamp) {
		if (PhotonNetwork.offlineMode) {
			GameController.instance.SwitchTo(GameState.SinglePlayerRace);
		} else {
			GameController.instance.SwitchTo(GameState.MultiPlayerRace);
		}
		
		foreach (CharacterState character in characterList) {
			if (character != null) {
				// Ready animations start after a random 0–1 s delay so the characters do not move
				// in lockstep.
				character.characterDirector.Invoke("PlayReadyAnimation", UnityEngine.Random.Range(0f, 1f));
			}
		}
		// The stage is synced to the race start time, not to the moment the RPC arrived.
		StageController.instance.SyncCurrentStage(timestamp + countDownTime);
		MainCameraScript.instance.SetCameraToRaceStart(localPlayerDirector.gameObject,
			StageController.instance.GetCurrentStageCameraZoomTransforms(), 
			StageController.instance.GetCurrentStageParallaxObjects());
		
		currentRaceState = RaceState.CountingDown;
		raceStartTime = timestamp + countDownTime;
		
		// Energy is spent only for Campaign, CampaignBoss and League races, when the countdown
		// begins.
		if (GameController.currentRaceSettings != null) {
			if (GameController.currentRaceSettings.type == RaceType.Campaign ||
				GameController.currentRaceSettings.type == RaceType.CampaignBoss ||
				GameController.currentRaceSettings.type == RaceType.League) {
			
				EnergyController.instance.TrySpendEnergy(EnergyController.GetEnergyRequired(GameController.currentRaceSettings.type));
			}
		}
		EveryplayController.StartRecording();
	}

	/// <summary>
	/// Called once by Update at raceStartTime.
	/// </summary>
	private void StartRace() {
		AnalyticsModel.instance.LogIsLastGameMasterClient(PhotonNetwork.isMasterClient);
		currentRaceState = RaceState.Racing;
		
		StageController.instance.PlayStageMusic();
		MainCameraScript.instance.SetCameraToTrackingCharacter();
		for (int i = 0; i < characterList.Count; i++) {
			characterList[i].characterDirector.PlayAnimation(CharacterAnimations.ReadyToRun);
			// Pushes each character deeper along z by 0.5 per list index plus 0.25: index 0 moves
			// -0.25 and index 2 moves -1.25, layering the runners.
			characterList[i].characterDirector.centerPoint.position += Vector3.back * 0.5f * i - Vector3.forward * 0.25f;
		}
	}
	
	/// <summary>
	/// Marks the race over and tears down all race objects through CleanUpRace.
	/// </summary>
	public void StopRace() {
		currentRaceState = RaceState.PostRace;
		CleanUpRace();
		MainCameraScript.instance.SetCameraToNotInRace();
	}
	
	/// <summary>
	/// State becomes PostRace even when the race was already quit; null race settings are then the
	/// sign to stop.
	/// </summary>
	public void QuitRace(bool forceQuit = false) {
		HideDungeonWaveNumber();
	
		currentRaceState = RaceState.PostRace;
		if (GameController.currentRaceSettings == null) { // if currentRaceSettings is null, it means we already quit
			return;
		}
		
		// Thief races remove the thief locally and report a loss with the player's star total
		// unless the race was won.
		if (GameController.currentRaceSettings.type == RaceType.Thief) {
			string thiefID = (string)(GameController.currentRaceSettings.parameters[RaceSettingsParams.thiefID]);
			ThiefModel.RemoveThief(thiefID);
			
			if (wonThiefRace == false) {
				ServerController.instance.LoseThiefRace(thiefID, (int)instance.localPlayerDirector.totalStars);
			}
			StartCoroutine(QuitRaceSoon());
		} else if (GameController.currentRaceSettings.type == RaceType.Dungeon) {
			StartCoroutine(QuitRaceSoon());
		} else if (forceQuit == true) {
			Debug.Log ("Quitting and submitting quit to Photon");
			PhotonNetwork.RaiseEvent(192, 
			                         GHTool.BuildPhotonEventContent(localPlayerDirector.photonView), 
			                         true, null);	
			StartCoroutine(QuitRaceSoon(0.2f));
		} else {
			StartCoroutine(QuitRaceSoon());
		}
	}

	/// <summary>
	/// Returns to the map after the optional delay, updating chat status, ads and analytics first.
	/// </summary>
	private IEnumerator QuitRaceSoon(float iWaitSeconds = 0.0f) {
		if (iWaitSeconds > 0f) {
			yield return new WaitForSeconds(iWaitSeconds);
		}
		ChatController.instance.PlayerStatusUpdate(PlayerStatus.InMenu);
		AdsModel.instance.ShowRaceEndAds();
		AnalyticsModel.instance.HandleEndOfRace();
		GameController.instance.SwitchTo(GameState.Map);
	}
	
	/// <summary>
	/// Destroys all networked objects, cleans up and always restarts as a single-player race with
	/// the same rule set.
	/// </summary>
	public void ResetRace() {
		PhotonNetwork.DestroyAll();
		CleanUpRace();
		StageController.instance.StopStageMusic();
		InitializeNewRace(currentRuleSet, true);
		StatsBar.instance.MoveStatsBarOut();
		RaceHUD.instance.ShowRaceHUD();
		FriendsPanel.instance.MovePanelOffScreen();
	}
	
	/// <summary>
	/// Runs for any character crossing the line. The client that owns the view reports the finish
	/// time to everyone; the local player's own crossing also drives the end-of-race UI.
	/// </summary>
	public void CrossFinishLine(PhotonView characterPhotonView) {

		if (characterPhotonView.isMine && !teleportCalled) {
			// to reduce the number of times the players hit the same race position by lowering the probability that will happen
			float distance = UnityEngine.Random.Range(0f, 100f) * .00001f;
			photonView.RPC ("ReportFinishTime", PhotonTargets.All, characterPhotonView.viewID, distance);
			PhotonNetwork.RaiseEvent(199, 
		                      		GHTool.BuildPhotonEventContent(characterPhotonView, 0f), 
		                      		true, null);
		}
		if (characterPhotonView.owner == PhotonNetwork.player) {
			currentRaceState = RaceState.PostRace;
			MainCameraScript.instance.SetCameraToEndingRace();
			RaceHUD.instance.HideRaceHUD();

			// finishTimes.Count at this point is read as the finishing place; a count of 1 counts
			// as a win. Thief results pass that count as the place with zero stars.
			if (GameController.currentRaceSettings.type == RaceType.Thief) {
				if (finishTimes.Count == 1) {
					string thiefID = (string)(GameController.currentRaceSettings.parameters[RaceSettingsParams.thiefID]);
					ServerController.instance.WinThiefRace(thiefID, 0);
					wonThiefRace = true;
				} else {
					wonThiefRace = false;
				}
				RaceFinished(finishTimes.Count, 0);
			} else if (GameController.currentRaceSettings.type == RaceType.Dungeon) {
				// Dungeon races show the dungeon win or loss panels with the star total instead of
				// calling RaceFinished.
				if (finishTimes.Count == 1) {
					wonDungeonRace = true;
					DungeonModel.instance.BeatDungeonLevel((int)characterPhotonView.gameObject.GetComponent<CharacterDirector>().totalStars);
				} else {
					wonDungeonRace = false;
					DungeonModel.instance.DisplayDungeonLostPanel((int)characterPhotonView.gameObject.GetComponent<CharacterDirector>().totalStars);
				}
			} else {
				CharacterDirector charDirector = characterPhotonView.gameObject.GetComponent<CharacterDirector>();
				if (GameController.currentRaceSettings.type == RaceType.Friend) {
					if(GameModel.isTestMode)
						Debug.Log("Report friend race");
					// Friend races report the star total by event but show zero stars in the
					// summary.
					PhotonNetwork.RaiseEvent(194, 
					                         GHTool.BuildPhotonEventContent(characterPhotonView, (int)charDirector.totalStars),
					                         true, null);
					RaceFinished(charDirector.positionInRace, 0);
				} else { // campaign, boss
					if (GameModel.isTestMode)
						Debug.Log ("Report regular race");
						// Other race types report the stars and show the character's
						// positionInRace and star total.
						PhotonNetwork.RaiseEvent(196, 
													GHTool.BuildPhotonEventContent(characterPhotonView, (int)charDirector.totalStars),
													true, null);

					RaceFinished(charDirector.positionInRace, (int)charDirector.totalStars);
				}
			}
			
			// Flagbot wave and finish sound only for a character that is not this client's bot; in
			// dungeons the sound plays only for the first finisher.
			if (!characterPhotonView.gameObject.GetComponent<CharacterDirector>().IsMyBot()) {
				endBot.PlayEndWave();
				if (GameController.currentRaceSettings.type == RaceType.Dungeon) {
					if (finishTimes.Count == 1) {
						SoundController.instance.PlaySound(SoundEnum.CrossFinishNormal);
					}
				} else {
					SoundController.instance.PlaySound(SoundEnum.CrossFinishNormal);
				}
			}
		}

		// Every registered character gets its podium place finalized 1.5 s after crossing.
		if (playerList.ContainsKey(characterPhotonView.viewID)) {
			playerList[characterPhotonView.viewID].Invoke("FinalizePodiumPosition", 1.5f);
		}
	}
	
	/// <summary>
	/// Places a character on the podium, resolving clashes. If the place is taken, the lowest free
	/// place from 1 to 4 is used: with 1 and 2 taken, a second claim for 2 goes to 3. Places
	/// outside 1–4 use the fourth-place transform.
	/// </summary>
	public void SetPodiumPosition(int viewID, int position) {
		if (!playerList.ContainsKey(viewID)) {
			return;
		}
		if (playersOnPodium.ContainsKey(position)) { // something wrong happened with the finish times
			if (GameModel.isTestMode) {
				string finishTimePanelText = string.Empty;
				foreach (int finishTimeViewID in finishTimes.Keys) {
					finishTimePanelText += finishTimeViewID.ToString() + " : " + finishTimes[finishTimeViewID].ToString() + "\r\n";
				}
				PanelModel.instance.CreateAlertPanel(default(AlertPanelScript.YesButtonDelegate),default(AlertPanelScript.CloseButtonDelegate), "PODIUM ERROR - SHOW THIS TO MORGAN", finishTimePanelText);	
			}
			for (int i = 1; i <= playersPerRace; i++) {
				if (!playersOnPodium.ContainsKey(i)) {
					position = i;
					break;
				}
			}
		}
		playersOnPodium[position] = viewID;

		Podium podium = StageController.instance.currentStage.podium;
		Vector3 positionTransform = podium.fourthPosition.position;
		switch(position) {
		case 1: positionTransform = podium.firstPosition.position; break;
		case 2: positionTransform = podium.secondPosition.position; break;
		case 3: positionTransform = podium.thirdPosition.position; break;
		case 4: positionTransform = podium.fourthPosition.position; break;
		}
		playerList[viewID].characterState.SetFinishingPosition(position, positionTransform);
		podium.InitializePodiumCharacter(position, playerList[viewID]);
	}
	
	/// <summary>
	/// The first report seen by the master starts the shared teleport timer on all clients.
	/// </summary>
	[RPC] public void ReportFinishTime(int viewID, float distanceFromFinish, PhotonMessageInfo info) {
		if (finishTimes.Count <= 0 && PhotonNetwork.isMasterClient) {
			photonView.RPC ("StartTeleportTimer", PhotonTargets.All);
		}
		// The sender's timestamp is used so every client stores the same value; offline there is
		// no sender time, so local Photon time is used.
		double timestamp = info.timestamp;
		if (PhotonNetwork.offlineMode) {
			timestamp = PhotonNetwork.time;
		}
		// Only the first report per view counts. For example, a crossing at 120.0 with offset
		// 0.0005 stores 120.0005, while a teleport at 132 with 8 units left stores 140, ranking it
		// behind real finishers.
		if (!finishTimes.ContainsKey(viewID)) {
			finishTimes[viewID] = timestamp + distanceFromFinish;
		}
	}
	
	/// <summary>
	/// Deadline is 12 s after the sender's timestamp, so all clients share it.
	/// </summary>
	[RPC] public void StartTeleportTimer(PhotonMessageInfo info) {
		if (PhotonNetwork.offlineMode) {
			teleportTime = PhotonNetwork.time + timeBeforeTeleport;
		} else {
			teleportTime = info.timestamp + timeBeforeTeleport;
		}
	}
	
	/// <summary>
	/// Ends the race for everyone still running: owners report a finish time padded by the distance
	/// left, characters far from the line are moved onto it, dead ones are revived and the camera
	/// follows the local player.
	/// </summary>
	protected void TeleportToFinish() {
		if (StageController.instance.currentStage == null) {
			return;
		}
		
		Vector3 finishLinePosition = StageController.instance.currentStage.finishLinePosition.position;
		foreach (CharacterState character in characterList) {
			if (character.hasCrossedFinishLine) {
				continue;
			}
			if (character.photonView.isMine) {
				// Distance left plus up to 0.01 random jitter, clamped at 0 for characters already
				// past the line.
				float distance = (finishLinePosition.x - character.transform.position.x) + UnityEngine.Random.Range(0f, 100f) * .0001f;
				if (distance < 0 ) {
					distance = 0f;
				}
				photonView.RPC ("ReportFinishTime", PhotonTargets.All, character.photonView.viewID, distance);
				PhotonNetwork.RaiseEvent(199, 
			                      		GHTool.BuildPhotonEventContent(character.photonView, distance), 
			                      		true, null);
			}
			// Only characters more than 5 units short of the line are moved; their own z is kept
			// so depth layering survives.
			if (finishLinePosition.x - character.transform.position.x > 5.0f) {
				finishLinePosition.z = character.transform.position.z;
				character.transform.position = finishLinePosition;
			}
			if (character.characterLife == CharacterLife.Dead) {
				character.ForceRevive();
			}
			if (character.isMyCharacter) {
				MainCameraScript.instance.TeleportCamera(character.gameObject);
				MainCameraScript.instance.SetCameraToEndingRace();
			}
		}
	}

	/// <summary>
	/// Shows the end-of-race UI; thief races get their own panel based on wonThiefRace.
	/// </summary>
	private void RaceFinished(int playerPos, int playerStars) {
		AnalyticsModel.instance.LogRaceFinish(GameController.currentRaceSettings, playerPos);
		FriendsPanel.instance.MovePanelOut();
		FriendsPanel.instance.ActivateLobbyButton(true);
		StatsBar.instance.MoveStatsBarIn();

		if (GameController.currentRaceSettings.type == RaceType.Thief) {
			PanelModel.instance.CreateThiefEndRacePanel(wonThiefRace);
		} else {
			EndRaceSummaryPanel.instance.ShowRaceSummaryPanel(playerPos, playerStars);		
		}
	}
	
	private void RetryObjective() {
		
	}

	/// <summary>
	/// Destroys the characters before replacing the lists, so objects from the previous race are
	/// not left in the scene.
	/// </summary>
	public void CleanUpRace() {
		if (characterList != null) {
			for (int i = 0; i < characterList.Count; i++) {
				GameObject.Destroy(characterList[i].gameObject);
			}
		}

		// Fresh per-race collections and counters; the registration, load-tracking and finish code
		// use these.
		characterList = new List<CharacterState>();
		playerList = new Dictionary<int, CharacterDirector>();
		playerLoadedLevelList = new List<int>();
		finishTimes = new Dictionary<int, double>();
		playersOnPodium = new Dictionary<int, int>();
		
		countdownLWFPlayed = new bool[playersPerRace];
		teleportTime = 0.0;
		teleportCalled = false;
		botsCreated = 0;
		wonThiefRace = false;
		wonDungeonRace = false;
		
		for (int i = 0; i < allRagdolls.Count; i++) {
			GameObject.Destroy(allRagdolls[i]);
		}

		countdownLWF.gameObject.SetActive(false);
		if (startBot != null) {
			startBot.gameObject.SetActive(false);
		}
		if (endBot != null) {
			endBot.gameObject.SetActive(false);
		}
		StageController.instance.DestroyCurrentStage();
		WeaponController.instance.CleanUp();
		SoundController.instance.UnloadAllStageSounds();
		SoundController.instance.UnloadAllWeaponSounds();
		
		// Unloads assets no longer referenced after the stage, weapons and sounds are released,
		// then forces a garbage collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	// AI
	public GameObject GetCharacterGOToAttack(GameObject attackingCharacter) {
		float attackingCharacterXPos = attackingCharacter.transform.position.x;
		float closestDistance = float.MaxValue;
		GameObject closestCharacter = null;
		foreach (CharacterState c in characterList) {
			GameObject characterGO = c.gameObject;
			if (c.characterLife != CharacterLife.Dead && 
			    characterGO.GetPhotonView().viewID != attackingCharacter.GetPhotonView().viewID) {
				if (characterGO.transform.position.x > attackingCharacterXPos) {
					if (characterGO.transform.position.x < closestDistance) {
						closestDistance = characterGO.transform.position.x;
						closestCharacter = characterGO;
					}
				}
			}
		}
		return closestCharacter;
	}

	// AI
	public GameObject GetCharacterGOInFirst(GameObject attackingCharacter) {
		GameObject furthestRightCharacter = null;
		float furthestXPos = float.MinValue;
		foreach (CharacterState c in characterList) {
			GameObject characterGO = c.gameObject;
			if (!c.hasCrossedFinishLine) {
				if (characterGO.transform.position.x > furthestXPos) {
					furthestXPos = characterGO.transform.position.x;
					furthestRightCharacter = characterGO;
				}
			}
		}
		if (furthestRightCharacter != null && 
			furthestRightCharacter.GetPhotonView().viewID == attackingCharacter.GetPhotonView().viewID) {
			furthestRightCharacter = null;
		}
		return furthestRightCharacter;
	}
	
	/// <summary>
	/// 1-based rank by x, highest first: x values 50, 40 and 45 give ranks 1, 3 and 2. Returns -1
	/// when the object is not in characterList.
	/// </summary>
	public int GetCharacterGOPosition(GameObject characterGO) {
		List<CharacterState> orderedCharacterList = 
			characterList.OrderByDescending(c => c.gameObject.transform.position.x).ToList();

		int currentCount = 1;
		foreach (CharacterState c in orderedCharacterList) {
			if (characterGO.GetPhotonView().viewID == c.gameObject.GetPhotonView().viewID) {
				return currentCount;
			}
			currentCount++;
		}
		return -1;
	}
	
	/// <summary>
	/// Sends the view and login name as a reliable custom Photon event.
	/// </summary>
	public void LinkLoginName(PhotonView view, string loginName) {
		PhotonNetwork.RaiseEvent(198,
		                         GHTool.BuildPhotonEventContent(view, loginName), true, null);
	}

	/// <summary>
	/// Bots get a random number from 1000 to 9998 as their name, because the upper bound of the
	/// integer Random.Range is exclusive.
	/// </summary>
	public void LinkBot(PhotonView view) {
		PhotonNetwork.RaiseEvent(198,
		                         GHTool.BuildPhotonEventContent(view, (UnityEngine.Random.Range(1000, 9999)).ToString()), true, null);
	}

	/// <summary>
	/// The wave display is created on first use; later calls reshow the existing one and update its
	/// number.
	/// </summary>
	public void ShowDungeonWaveNumber(int waveNum) {
		if (dungeonWave == null) {
			GameObject waveGO = Instantiate(waveNumberPrefab) as GameObject;
			dungeonWave = waveGO.GetComponent<DungeonWaveNumberScript>();
			dungeonWave.SetText(waveNum);
		} else {
			dungeonWave.ShowWaveNumber();
			dungeonWave.SetText(waveNum);
		}
	}

	/// <summary>
	/// Hides the wave number only if it exists and is active.
	/// </summary>
	public void HideDungeonWaveNumber() {
		if (dungeonWave != null && dungeonWave.gameObject.activeSelf) {
			dungeonWave.HideWaveNumber();
		}
	}
}
