using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Which part of the game is showing (town, map, a race) and the settings of the race being
/// started or run. It sits in the play scene; the state and the race settings are static, so
/// the race code reads them without a reference.
/// </summary>
public class GameController : MonoBehaviour
{
	public static GameController instance;

	public delegate void GameStateChangedDelegate(GameState iState);
	/// <summary>
	/// Told of every switch, after currentGameState has changed.
	/// </summary>
	public static GameStateChangedDelegate gameStateChangedDelegate;

	public static GameState currentGameState { get; private set; }

	/// <summary>
	/// The race being started or run; null when none is.
	/// </summary>
	public static RaceSettings currentRaceSettings;
	// The race last started, kept for ReplayRace after currentRaceSettings is cleared.
	private static RaceSettings lastRaceSettings;

	// The town's music, playing in the town and on the map.
	public AudioSource townMusic;

	/// <summary>
	/// What kind of race to run and its parameters (the stage, the thief...), keyed by
	/// RaceSettingsParams.
	/// </summary>
	public class RaceSettings
	{
		public RaceType type;
		public Dictionary<System.Enum, object> parameters = new Dictionary<System.Enum, object>();

		public RaceSettings(RaceType iType)
		{
			type = iType;
		}

		public override string ToString()
		{
			string result = type.ToString();
			foreach (KeyValuePair<System.Enum, object> pair in parameters)
			{
				result += " " + pair.Key + ":" + pair.Value;
			}
			return result;
		}
	}

	void Awake()
	{
		instance = this;
		// A new play scene starts in town with no race.
		currentGameState = GameState.Town;
		currentRaceSettings = null;
	}

	public void SwitchTo(GameState iState)
	{
		if (GameModel.isTestMode)
		{
			Debug.Log("GameController.SwitchTo " + iState + " from " + currentGameState);
		}
		bool wasRacing = IsRaceState(currentGameState);
		currentGameState = iState;

		if (iState == GameState.Town || iState == GameState.Map)
		{
			if (wasRacing)
			{
				EndRace();
			}
			PlayTownMusic();
		}

		if (gameStateChangedDelegate != null)
		{
			gameStateChangedDelegate(iState);
		}
	}

	private void PlayTownMusic()
	{
		if (!townMusic.isPlaying)
		{
			townMusic.loop = true;
			townMusic.volume = (float)SoundController.AUDIO_VOLUME[PlayerModel.instance.optionsMusicVolume];
			townMusic.Play();
		}
	}

	public void StopTownMusic()
	{
		townMusic.Stop();
	}

	private static bool IsRaceState(GameState iState)
	{
		return iState == GameState.SinglePlayerRace || iState == GameState.MultiPlayerRace;
	}

	// Back from a race: the racers, the stage and the room go, and the HUD with them.
	private void EndRace()
	{
		RaceController.instance.StopRace();
		RoomController.instance.LeaveRace();
		RaceHUD.instance.HideRaceHUD();
		StatsBar.instance.MoveStatsBarIn();
		currentRaceSettings = null;
	}

	/// <summary>
	/// A campaign stage: against other players on the same stage, or only against bots when
	/// iSinglePlayer.
	/// </summary>
	public void PlayCampaign(int iStage, bool iSinglePlayer)
	{
		RaceSettings raceSettings = new RaceSettings(iSinglePlayer ? RaceType.StageSinglePlayer : RaceType.Campaign);
		raceSettings.parameters[RaceSettingsParams.stage] = iStage;
		StartRace(raceSettings);
	}

	public void PlayCampaignBossStage(int iStage)
	{
		RaceSettings raceSettings = new RaceSettings(RaceType.CampaignBoss);
		raceSettings.parameters[RaceSettingsParams.stage] = iStage;
		StartRace(raceSettings);
	}

	/// <summary>
	/// A league race against whoever is playing, on a random stage.
	/// </summary>
	public void PlayPublicGame()
	{
		StartRace(new RaceSettings(RaceType.League));
	}

	/// <summary>
	/// A friendly match, in the room of the friend iFriendName or, when null, in the player's own
	/// room, open to any friend.
	/// </summary>
	public void PlayFriendlyGame(string iFriendName)
	{
		RaceSettings raceSettings = new RaceSettings(RaceType.Friend);
		if (iFriendName != null)
		{
			raceSettings.parameters[RaceSettingsParams.friendName] = iFriendName;
		}
		StartRace(raceSettings);
	}

	public void PlayThiefRace(int iStage, string iThiefID)
	{
		RaceSettings raceSettings = new RaceSettings(RaceType.Thief);
		raceSettings.parameters[RaceSettingsParams.stage] = iStage;
		raceSettings.parameters[RaceSettingsParams.thiefID] = iThiefID;
		StartRace(raceSettings);
	}

	/// <summary>
	/// The race just run, once more; false when it was not started.
	/// </summary>
	public bool ReplayRace()
	{
		return lastRaceSettings != null && StartRace(lastRaceSettings);
	}

	/// <summary>
	/// Refused (false) when the player lacks the energy the race costs (spent when its countdown starts).
	/// A race still showing is ended first (back to the map); RoomController then loads the new
	/// one, offline or through a room.
	/// </summary>
	private bool StartRace(RaceSettings iRaceSettings)
	{
		if (EnergyController.instance.CurrentEnergy < EnergyController.GetEnergyRequired(iRaceSettings.type))
		{
			LocalizationModel localizationModel = LocalizationModel.instance;
			PanelModel.instance.CreateAlertPanel(localizationModel.GetLocalizedString("NOT_ENOUGH_RESOURCES"),
				localizationModel.GetLocalizedString("NOT_ENOUGH_ENERGY"));
			return false;
		}
		if (GameModel.isTestMode)
		{
			Debug.Log("GameController: starting a race " + iRaceSettings);
		}
		if (IsRaceState(currentGameState))
		{
			SwitchTo(GameState.Map);
		}
		currentRaceSettings = iRaceSettings;
		lastRaceSettings = iRaceSettings;
		RoomController.instance.JoinRace(iRaceSettings);
		return true;
	}
}
