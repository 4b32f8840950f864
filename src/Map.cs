using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The campaign's level map, shown only in the Map state. Its level buttons (children placed in
/// the scene, one per stage) register themselves in mapButtons by stage number. The map marks the
/// played, current and locked stages, stands the player's marker on the current stage (walking it
/// along the previous stage's NextLevelTransforms when the player has just moved on), puts the
/// thieves of ThiefModel and the friends' markers on their stages, and moves the map camera
/// through its own TouchManager.
/// </summary>
public class Map : MonoBehaviour
{
	public static Map instance;
	
	/// <summary>
	/// The level buttons by stage number, filled by LevelButton.Awake.
	/// </summary>
	public Dictionary<int, LevelButton> mapButtons = new Dictionary<int, LevelButton>();
	
	/// <summary>
	/// The friends' markers by the map position they stand on (GetIconPositionFromPoints), so
	/// FriendIconSelector can fan out the markers that share a stage.
	/// </summary>
	public Dictionary<Vector3, List<FriendIconScript>> allFriendIconPositions = new Dictionary<Vector3, List<FriendIconScript>>();
	
	// The player's marker, standing on the current stage.
	public CharacterIconScript playerIcon;
	
	private TouchManager mapTouchManager;
	private List<FriendIconScript> allFriendIcons = new List<FriendIconScript>();
	private int shownStage = -1;
	private int nextThiefIndex = 0;
	
	// Thieves already announced by the alert, so each is announced once.
	private static List<string> announcedThieves = new List<string>();
	
	// As PlayerModel's: below the league each stage is 10 points, so 0-9 points is stage 0.
	private const int POINTS_PER_STAGE = 10;
	private const int LEAGUE_START_POINTS = 1500;
	
	private const float CAMERA_MOVE_TIME = 0.5f;
	private const float THIEF_CAMERA_MOVE_TIME = 1f;
	private const float WALK_TIME_PER_POINT = 0.3f;
	
	// Friends stand up and to the left of their stage's button; the thief marker is above it.
	private static Vector3 FRIEND_ICON_OFFSET = new Vector3(-1.6f, 1.2f, -0.2f);
	// From the league on, friends stand right of the last stage, further right the more points.
	private static Vector3 LEAGUE_ICON_OFFSET = new Vector3(4f, 1.2f, -0.2f);
	private const float LEAGUE_UNITS_PER_POINT = 0.02f;
	// A stack of markers shows this many, a little apart; the rest wait hidden for the fan-out.
	private const int MAX_STACKED_ICONS = 3;
	private static Vector3 STACKED_ICON_STEP = new Vector3(0.3f, 0f, 0.01f);
	private static Vector3 PLAYER_ICON_OFFSET = new Vector3(0f, 0f, -0.3f);
	
	/*##################################### UNITY EVENT METHODS ######################################*/
	
	void Awake()
	{
		instance = this;
		mapTouchManager = GetComponent<TouchManager>();
		// Subscribed here, not in Start, so the first switch to the map is not missed.
		GameController.gameStateChangedDelegate += GameStateChangedHandler;
		ChatController.instance.onFriendStatusUpdated += FriendStatusUpdatedHandler;
	}
	
	void Start()
	{
		// The buttons have registered in their Awake; the map shows only in the Map state.
		if (GameController.currentGameState == GameState.Map)
		{
			ShowMap();
		}
		else
		{
			HideMap();
		}
	}
	
	void OnDestroy()
	{
		GameController.gameStateChangedDelegate -= GameStateChangedHandler;
		ChatController.instance.onFriendStatusUpdated -= FriendStatusUpdatedHandler;
	}
	
	// A friend added or updated while the map shows gets their marker at once.
	private void FriendStatusUpdatedHandler(string iUser, int iStatus, bool iGotMessage, object iMessage)
	{
		if (gameObject.activeSelf)
		{
			ShowFriendIcons();
		}
	}
	
	private void GameStateChangedHandler(GameState iState)
	{
		if (iState == GameState.Map)
		{
			ShowMap();
		}
		else
		{
			HideMap();
		}
	}
	
	/*######################################## SHOWING THE MAP ########################################*/
	
	private void ShowMap()
	{
		gameObject.SetActive(true);
		mapTouchManager.SetUpTouchCamera();
		
		int currentStage = GetCurrentStage();
		ResetGoneThieves();
		RefreshButtons(currentStage);
		ShowThieves();
		ShowFriendIcons();
		ShowPlayerIcon(currentStage);
		CenterCameraToStage(currentStage, 0f);
		
		ShowNewThiefAlert();
	}
	
	private void HideMap()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The stage the player races next: from the league points, and from the league on (or past
	/// the last button) the last stage of the map.
	/// </summary>
	private int GetCurrentStage()
	{
		return GetStageOnMap(PlayerModel.instance.leaguePoints / POINTS_PER_STAGE);
	}
	
	// The stage itself, or the nearest one below it that has a button.
	private int GetStageOnMap(int iStage)
	{
		while (iStage > 0 && !mapButtons.ContainsKey(iStage))
		{
			iStage--;
		}
		return iStage;
	}
	
	/// <summary>
	/// Played stages are active, the current one has the player standing on it, later ones are
	/// locked. Thief stages are marked after this by ShowThieves.
	/// </summary>
	private void RefreshButtons(int iCurrentStage)
	{
		foreach (KeyValuePair<int, LevelButton> pair in mapButtons)
		{
			LevelButton button = pair.Value;
			// Shown again in case the player stood here before.
			button.displayName.gameObject.SetActive(true);
			button.stageNumberBG.gameObject.SetActive(true);
			
			if (pair.Key == iCurrentStage)
			{
				button.SetButtonActiveWithPlayerStanding();
			}
			else
			{
				button.SetButtonActive(pair.Key < iCurrentStage);
			}
		}
	}
	
	/// <summary>
	/// The player's marker stands on the current stage. When the player has moved on by one stage
	/// since the map was last shown, it walks there from the previous stage along that stage's
	/// NextLevelTransforms.
	/// </summary>
	private void ShowPlayerIcon(int iCurrentStage)
	{
		if (playerIcon == null)
		{
			// The map may have no player marker.
			shownStage = iCurrentStage;
			return;
		}
		
		playerIcon.UpdateIcon();
		playerIcon.UpdateLeaguePoints();
		
		if (shownStage >= 0 && iCurrentStage == shownStage + 1 && mapButtons.ContainsKey(shownStage))
		{
			StartCoroutine(WalkPlayerIcon(shownStage, iCurrentStage));
		}
		else
		{
			playerIcon.transform.position = mapButtons[iCurrentStage].transform.position + PLAYER_ICON_OFFSET;
		}
		shownStage = iCurrentStage;
	}
	
	private IEnumerator WalkPlayerIcon(int iFromStage, int iToStage)
	{
		LevelButton fromButton = mapButtons[iFromStage];
		LevelButton toButton = mapButtons[iToStage];
		
		playerIcon.transform.position = fromButton.transform.position + PLAYER_ICON_OFFSET;
		// The stage being walked to shows as current until the player stands on it.
		toButton.SetButtonCurrentStage();
		
		// Unity gives an unset array as empty; here it may be left null.
		if (fromButton.NextLevelTransforms != null)
		{
			foreach (Transform point in fromButton.NextLevelTransforms)
			{
				GHTool.MoveTo(playerIcon.gameObject, point.position + PLAYER_ICON_OFFSET, WALK_TIME_PER_POINT);
				yield return new WaitForSeconds(WALK_TIME_PER_POINT);
			}
		}
		
		GHTool.MoveTo(playerIcon.gameObject, toButton.transform.position + PLAYER_ICON_OFFSET, WALK_TIME_PER_POINT);
		yield return new WaitForSeconds(WALK_TIME_PER_POINT);
		
		toButton.SetButtonActiveWithPlayerStanding();
	}
	
	/*############################################# CAMERA #############################################*/
	
	public void CenterCameraToStage(int iStageID)
	{
		CenterCameraToStage(iStageID, CAMERA_MOVE_TIME);
	}
	
	/// <summary>
	/// Moves the map camera over iTime seconds to the stage's button; a stage with no button
	/// leaves the camera where it is.
	/// </summary>
	public void CenterCameraToStage(int iStageID, float iTime)
	{
		if (mapButtons.ContainsKey(iStageID))
		{
			mapTouchManager.GoToPosition(mapButtons[iStageID].transform.position, iTime);
		}
	}
	
	/// <summary>
	/// A button held on the map stops the map from being dragged until it is let go.
	/// </summary>
	public void HandleButtonDown()
	{
		mapTouchManager.HandleButtonDown();
	}
	
	public void HandleButtonUp()
	{
		mapTouchManager.HandleButtonUp();
	}
	
	/*######################################### LEVEL SUMMARY #########################################*/
	
	/// <summary>
	/// The summary of a played or the current stage, from which it is raced. Locked stages open
	/// nothing.
	/// </summary>
	public void OpenLevelSummary(int iLevelID)
	{
		if (iLevelID > GetCurrentStage())
		{
			return;
		}
		
		GameObject panelGO = PanelModel.instance.CreatePanel(Resources.Load("Prefabs/LevelSummaryPanel") as GameObject);
		LevelSummary levelSummary = panelGO.GetComponent<LevelSummary>();
		levelSummary.LoadSummary(iLevelID);
	}
	
	/// <summary>
	/// The current stage (the next race): when iCenterCamera the camera moves there over iDelay
	/// seconds, and when iOpenSummary its summary opens once iDelay has passed.
	/// </summary>
	public void ShowCurrentRace(bool iOpenSummary, bool iCenterCamera, float iDelay)
	{
		int currentStage = GetCurrentStage();
		
		if (iCenterCamera)
		{
			CenterCameraToStage(currentStage, iDelay);
		}
		
		if (iOpenSummary)
		{
			if (iDelay > 0f)
			{
				StartCoroutine(OpenLevelSummarySoon(currentStage, iDelay));
			}
			else
			{
				OpenLevelSummary(currentStage);
			}
		}
	}
	
	private IEnumerator OpenLevelSummarySoon(int iLevelID, float iDelay)
	{
		yield return new WaitForSeconds(iDelay);
		OpenLevelSummary(iLevelID);
	}
	
	/*############################################ THIEVES ############################################*/
	
	/// <summary>
	/// Clears the stages whose thief is gone (beaten, or escaped as its panel saw);
	/// RefreshButtons gives them their own look back.
	/// </summary>
	private void ResetGoneThieves()
	{
		foreach (LevelButton button in mapButtons.Values)
		{
			if (button.isThiefStage && (ThiefModel.allThieves == null || !ThiefModel.allThieves.ContainsKey(button.thiefID)
			                            || !IsThiefOnMap(ThiefModel.allThieves[button.thiefID])))
			{
				button.Reset();
			}
		}
	}
	
	/// <summary>
	/// Marks the stage of each thief of ThiefModel with the thief's look and marker.
	/// </summary>
	private void ShowThieves()
	{
		if (ThiefModel.allThieves == null)
		{
			return;
		}
		
		foreach (Thief thief in ThiefModel.allThieves.Values)
		{
			if (IsThiefOnMap(thief))
			{
				mapButtons[thief.stageID].SetThiefLevel(thief.thiefID, thief.expirationTime, thief.goldReward, thief.beanReward);
			}
		}
	}
	
	/// <summary>
	/// An escaped thief stays in ThiefModel until the next sync but is off the map; the server may
	/// also name a stage this map has no button for.
	/// </summary>
	private bool IsThiefOnMap(Thief iThief)
	{
		return iThief.expirationTime > ServerVarsModel.instance.GetCurrentServerTime() && mapButtons.ContainsKey(iThief.stageID);
	}
	
	/// <summary>
	/// Each press moves the camera to the stage of the next thief, in turn.
	/// </summary>
	public void ShowNextThief()
	{
		if (ThiefModel.allThieves == null)
		{
			return;
		}
		
		List<Thief> thieves = new List<Thief>();
		foreach (Thief thief in ThiefModel.allThieves.Values)
		{
			if (IsThiefOnMap(thief))
			{
				thieves.Add(thief);
			}
		}
		if (thieves.Count == 0)
		{
			return;
		}
		
		nextThiefIndex = nextThiefIndex % thieves.Count;
		CenterCameraToStage(thieves[nextThiefIndex].stageID, THIEF_CAMERA_MOVE_TIME);
		nextThiefIndex++;
	}
	
	/// <summary>
	/// The first thief not announced yet is announced by the bandits alert, whose Yes moves the
	/// camera to its stage.
	/// </summary>
	private void ShowNewThiefAlert()
	{
		if (ThiefModel.allThieves == null)
		{
			return;
		}
		
		foreach (Thief thief in ThiefModel.allThieves.Values)
		{
			if (!announcedThieves.Contains(thief.thiefID) && IsThiefOnMap(thief))
			{
				announcedThieves.Add(thief.thiefID);
				GameObject panelGO = PanelModel.instance.CreatePanel(Resources.Load("Prefabs/ThiefAlertPanel") as GameObject);
				panelGO.GetComponent<ThiefAlertPanelScript>().InitalizePanel(thief.stageID, thief.goldReward, thief.beanReward);
				return;
			}
		}
	}
	
	/*########################################## FRIEND ICONS ##########################################*/
	
	/// <summary>
	/// Where a friend's marker stands: below the league, on the stage of iPoints (all friends of
	/// one stage share the position); from the league on, right of the last stage by points. The
	/// rank is not shown on the map.
	/// </summary>
	public Vector3 GetIconPositionFromPoints(int iPoints, int iRank)
	{
		if (iPoints < LEAGUE_START_POINTS)
		{
			int stage = GetStageOnMap(iPoints / POINTS_PER_STAGE);
			return mapButtons[stage].transform.position + FRIEND_ICON_OFFSET;
		}
		
		int lastStage = GetStageOnMap(LEAGUE_START_POINTS / POINTS_PER_STAGE);
		return mapButtons[lastStage].transform.position + LEAGUE_ICON_OFFSET
			+ Vector3.right * ((iPoints - LEAGUE_START_POINTS) * LEAGUE_UNITS_PER_POINT);
	}
	
	/// <summary>
	/// A marker for each friend of FriendsModel, made anew each time the map shows. Of the markers
	/// sharing a position only the first shows its name and can be tapped (FriendIconSelector fans
	/// them all out); a few more show behind it and the rest are hidden.
	/// </summary>
	private void ShowFriendIcons()
	{
		foreach (FriendIconScript icon in allFriendIcons)
		{
			Destroy(icon.gameObject);
		}
		allFriendIcons.Clear();
		allFriendIconPositions.Clear();
		
		GameObject friendIconPrefab = Resources.Load("Prefabs/FriendIconPrefab") as GameObject;
		
		foreach (FriendsInfo friend in FriendsModel.instance.friendsInfoList)
		{
			if (!friend.isFriend)
			{
				continue;
			}
			
			Vector3 position = GetIconPositionFromPoints(friend.playerLevel, friend.rank);
			if (!allFriendIconPositions.ContainsKey(position))
			{
				allFriendIconPositions[position] = new List<FriendIconScript>();
			}
			List<FriendIconScript> stack = allFriendIconPositions[position];
			int index = stack.Count;
			
			GameObject iconGO = Instantiate(friendIconPrefab, position + STACKED_ICON_STEP * index, Quaternion.identity) as GameObject;
			iconGO.transform.parent = transform;
			FriendIconScript icon = iconGO.GetComponent<FriendIconScript>();
			icon.friendInfo = friend;
			
			icon.SetNameVisible(index == 0);
			icon.collider.enabled = (index == 0);
			if (index >= MAX_STACKED_ICONS)
			{
				iconGO.SetActive(false);
			}
			
			stack.Add(icon);
			allFriendIcons.Add(icon);
		}
	}
}
