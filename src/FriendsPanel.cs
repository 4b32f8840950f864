using UnityEngine;

/// <summary>
/// The HUD's friends drawer. In: open on screen. Out: closed to its edge, where its handle and the
/// lobby button stay in reach. Off screen: gone during a race. The Friends tab lists the known
/// players, pinned ones first, as chat buttons; a player's chat tab shows the chat with them.
/// </summary>
public class FriendsPanel : MonoBehaviour
{
	public static FriendsPanel instance;
	
	public enum FriendsTabID
	{
		Friends,
		Chat
	}
	
	public tk2dButton handleButton;
	public tk2dButton friendsTabButton;
	public tk2dButton addFriendButton;
	public tk2dButton lobbyButton;
	
	public GameObject friendsTab;
	public GameObject chatTab;
	public UIScrollList friendsScrollList;
	public UIScrollList chatScrollList;
	public SpriteText chatNameText;
	
	// Where the closed drawer sits, from the open one.
	public Vector3 panelOutOffset = new Vector3(-9f, 0f, 0f);
	public float moveTime = 0.3f;
	
	private FriendsTabID currentTab = FriendsTabID.Friends;
	private FriendsInfo chatFriend;
	private Vector3 panelInPosition;
	private Vector3 panelOutPosition;
	private bool isPanelIn = false;
	private bool isOffScreen = false;
	
	private GameObject chatButtonPrefab;
	private GameObject chatContainerPrefab;
	
	void Awake()
	{
		instance = this;
		// The editor's position is the open one; the drawer starts closed.
		panelInPosition = transform.localPosition;
		panelOutPosition = panelInPosition + panelOutOffset;
		transform.localPosition = panelOutPosition;
	}
	
	void Start()
	{
		if (HUD.instance != null && HUD.instance.hudCamera != null)
		{
			handleButton.viewCamera = HUD.instance.hudCamera;
			friendsTabButton.viewCamera = HUD.instance.hudCamera;
			addFriendButton.viewCamera = HUD.instance.hudCamera;
			lobbyButton.viewCamera = HUD.instance.hudCamera;
		}
		handleButton.ButtonPressedEvent += HandleButtonHandler;
		friendsTabButton.ButtonPressedEvent += FriendsTabButtonHandler;
		addFriendButton.ButtonPressedEvent += AddFriendButtonHandler;
		lobbyButton.ButtonPressedEvent += LobbyButtonHandler;
		
		ChatController.instance.onFriendStatusUpdated += FriendStatusUpdatedHandler;
		
		ActivateLobbyButton(false);
		SelectTab(FriendsTabID.Friends);
	}
	
	void OnDestroy()
	{
		if (ChatController.instance != null)
		{
			ChatController.instance.onFriendStatusUpdated -= FriendStatusUpdatedHandler;
		}
	}
	
	#region Moving
	public void MovePanelIn()
	{
		MovePanelTo(panelInPosition);
		isPanelIn = true;
		SelectTab(currentTab);
	}
	
	public void MovePanelOut()
	{
		MovePanelTo(panelOutPosition);
		isPanelIn = false;
	}
	
	public void MovePanelOffScreen()
	{
		GHTool.StopAnimation(gameObject);
		transform.position = GHConst.POSITION_OFF_SCREEN;
		isPanelIn = false;
		isOffScreen = true;
	}
	
	/// <summary>
	/// Closes the drawer at once and hides it, handle and all, until it is moved in or out again.
	/// </summary>
	public void Hide()
	{
		GHTool.StopAnimation(gameObject);
		transform.localPosition = panelOutPosition;
		isPanelIn = false;
		isOffScreen = false;
		gameObject.SetActive(false);
	}
	
	private void MovePanelTo(Vector3 iLocalPosition)
	{
		gameObject.SetActive(true);
		GHTool.StopAnimation(gameObject);
		// Coming back from off screen starts from the closed place, not from far away.
		if (isOffScreen)
		{
			transform.localPosition = panelOutPosition;
			isOffScreen = false;
		}
		GHTool.MoveTo(gameObject, iLocalPosition, moveTime);
	}
	#endregion
	
	public void ActivateLobbyButton(bool iActive)
	{
		lobbyButton.gameObject.SetActive(iActive);
	}
	
	#region Tabs
	public void SelectTab(FriendsTabID iTab)
	{
		// A chat tab needs a player; without one the Friends tab shows.
		if (iTab == FriendsTabID.Chat && chatFriend == null)
		{
			iTab = FriendsTabID.Friends;
		}
		
		currentTab = iTab;
		friendsTab.SetActive(currentTab == FriendsTabID.Friends);
		chatTab.SetActive(currentTab == FriendsTabID.Chat);
		
		if (currentTab == FriendsTabID.Friends)
		{
			chatFriend = null;
			RefreshFriendsList();
		}
		else
		{
			RefreshChat();
		}
	}
	
	/// <summary>
	/// Opens the chat tab of that player; an unknown player shows the Friends tab.
	/// </summary>
	public void SelectTab(string iPlayerID)
	{
		chatFriend = FriendsModel.instance.GetFriendsInfo(iPlayerID);
		SelectTab(FriendsTabID.Chat);
	}
	
	private void RefreshFriendsList()
	{
		friendsScrollList.ClearList(true);
		
		foreach (FriendsInfo friend in FriendsModel.instance.pinnedFriendsList)
		{
			AddChatButton(friend, true);
		}
		foreach (FriendsInfo friend in FriendsModel.instance.friendsInfoList)
		{
			if (!FriendsModel.instance.pinnedFriendsList.Contains(friend))
			{
				AddChatButton(friend, false);
			}
		}
	}
	
	private void AddChatButton(FriendsInfo iFriend, bool iIsPinned)
	{
		if (chatButtonPrefab == null)
		{
			chatButtonPrefab = Resources.Load("Prefabs/FriendsChatButtonPrefab") as GameObject;
		}
		
		GameObject chatButtonGO = Instantiate(chatButtonPrefab) as GameObject;
		chatButtonGO.GetComponent<FriendsChatButton>().SetButtonToFriend(iFriend, iIsPinned);
		friendsScrollList.AddItem(chatButtonGO.GetComponent<UIListItemContainer>());
	}
	
	/// <summary>
	/// Shows the chat with chatFriend, alternating the line backgrounds, and marks it read.
	/// </summary>
	private void RefreshChat()
	{
		chatFriend.newChat = false;
		ChatController.instance.NewNotificationUpdate();
		chatNameText.Text = chatFriend.playerName;
		chatScrollList.ClearList(true);
		
		if (chatContainerPrefab == null)
		{
			chatContainerPrefab = Resources.Load("Prefabs/ChatContainerPrefab") as GameObject;
		}
		
		for (int i = 0; i < chatFriend.chatMessages.Count; i++)
		{
			GameObject chatContainerGO = Instantiate(chatContainerPrefab) as GameObject;
			chatContainerGO.GetComponent<ChatContainer>().SetText(chatFriend.chatMessages[i], i % 2 == 0);
			chatScrollList.AddItem(chatContainerGO.GetComponent<UIListItemContainer>());
		}
	}
	#endregion
	
	#region Pinning
	public void PinButton(FriendsInfo iFriend)
	{
		if (!FriendsModel.instance.pinnedFriendsList.Contains(iFriend))
		{
			FriendsModel.instance.pinnedFriendsList.Add(iFriend);
		}
		SaveModel.instance.SaveGame();
		if (currentTab == FriendsTabID.Friends)
		{
			RefreshFriendsList();
		}
	}
	
	public void UnpinButton(FriendsInfo iFriend)
	{
		FriendsModel.instance.pinnedFriendsList.Remove(iFriend);
		SaveModel.instance.SaveGame();
		if (currentTab == FriendsTabID.Friends)
		{
			RefreshFriendsList();
		}
	}
	#endregion
	
	#region Handlers
	private void FriendStatusUpdatedHandler(string iUser, int iStatus, bool iGotMessage, object iMessage)
	{
		if (currentTab == FriendsTabID.Chat && chatFriend != null && chatFriend.playerID == iUser)
		{
			RefreshChat();
		}
		else if (currentTab == FriendsTabID.Friends)
		{
			RefreshFriendsList();
		}
	}
	
	private void HandleButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		if (isPanelIn)
		{
			MovePanelOut();
		}
		else
		{
			MovePanelIn();
		}
	}
	
	private void FriendsTabButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		SelectTab(FriendsTabID.Friends);
	}
	
	/// <summary>
	/// Opens the search panel (AddFriendPanelScript), which looks the name up.
	/// </summary>
	private void AddFriendButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreatePanel(Resources.Load("Prefabs/AddFriendPanelPrefab") as GameObject);
	}
	
	/// <summary>
	/// After a race, takes the player to a friendly match lobby.
	/// </summary>
	private void LobbyButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		ActivateLobbyButton(false);
		MovePanelOut();
		GameController.instance.PlayFriendlyGame(null);
	}
	#endregion
}
