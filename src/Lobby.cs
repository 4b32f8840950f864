using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The waiting room of a multiplayer race: the racers in the room (players and the bots the room
/// adds), keyed by login name, and the seconds left before the race starts. Its back button
/// leaves the room.
/// </summary>
public class Lobby : MonoBehaviour
{
	public static Lobby instance;

	public GameObject lobbyCharacterPrefab;
	// Where the first racer stands; the others stand in a row to its right.
	public Transform firstCharacterPosition;
	public SpriteText titleText;
	public SpriteText timerText;
	public tk2dButton backButton;
	public PlayerQuickChat playerQuickChat;

	public Dictionary<string, LobbyCharacter> allLobbyCharacters = new Dictionary<string, LobbyCharacter>();

	private const float characterSpacing = 3f;
	private float raceStartTime = -1f;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		backButton.viewCamera = HUD.instance.hudCamera;
		backButton.ButtonPressedEvent += BackButtonHandler;
		HideLobby();
	}

	void Update()
	{
		if (raceStartTime < 0f)
		{
			return;
		}
		timerText.Text = Mathf.CeilToInt(Mathf.Max(0f, raceStartTime - Time.time)).ToString();
	}

	public void ShowLobby()
	{
		gameObject.SetActive(true);
		titleText.Text = LocalizationModel.instance.GetLocalizedString("WAITING_FOR_PLAYERS");
		timerText.Text = string.Empty;
		raceStartTime = -1f;
	}

	public void HideLobby()
	{
		raceStartTime = -1f;
		playerQuickChat.SetLobbyCharacterToFollow(null);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts down the iSeconds left before the race starts.
	/// </summary>
	public void SetTimeBeforeRace(float iSeconds)
	{
		raceStartTime = Time.time + iSeconds;
	}

	public LobbyCharacter AddLobbyCharacter(CharacterRaceInfo iCharacterRaceInfo, bool iIsLocalPlayer)
	{
		RemoveLobbyCharacter(iCharacterRaceInfo.loginName);

		Vector3 position = firstCharacterPosition.position + Vector3.right * characterSpacing * allLobbyCharacters.Count;
		GameObject characterGO = Instantiate(lobbyCharacterPrefab, position, Quaternion.identity) as GameObject;
		characterGO.transform.parent = transform;
		LobbyCharacter lobbyCharacter = characterGO.GetComponent<LobbyCharacter>();
		lobbyCharacter.Initialize(iCharacterRaceInfo);
		allLobbyCharacters[iCharacterRaceInfo.loginName] = lobbyCharacter;

		if (iIsLocalPlayer)
		{
			playerQuickChat.SetLobbyCharacterToFollow(lobbyCharacter);
		}
		return lobbyCharacter;
	}

	public void RemoveLobbyCharacter(string iLoginName)
	{
		LobbyCharacter lobbyCharacter;
		if (allLobbyCharacters.TryGetValue(iLoginName, out lobbyCharacter))
		{
			allLobbyCharacters.Remove(iLoginName);
			Destroy(lobbyCharacter.gameObject);
		}
	}

	public void ClearLobby()
	{
		foreach (LobbyCharacter lobbyCharacter in allLobbyCharacters.Values)
		{
			Destroy(lobbyCharacter.gameObject);
		}
		allLobbyCharacters.Clear();
		playerQuickChat.SetLobbyCharacterToFollow(null);
	}

	private void BackButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		RoomController.instance.LeaveRace();
	}
}
