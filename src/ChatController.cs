using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chat side of friends: the player's own status, and the status and messages that arrive
/// from friends, passed on to whoever listens (town characters, the friends panel). The updates are
/// asked of the server every FRIEND_UPDATE_INTERVAL seconds once the player has an account.
/// </summary>
public class ChatController : MonoBehaviour
{
	public static ChatController instance;
	
	/// <summary>
	/// iStatus is a PlayerStatus code; iMessage is the ChatMessage that came with the update when
	/// iGotMessage is true, else null.
	/// </summary>
	public delegate void FriendStatusUpdatedDelegate(string iUser, int iStatus, bool iGotMessage, object iMessage);
	public FriendStatusUpdatedDelegate onFriendStatusUpdated;
	
	/// <summary>
	/// iNewNotifications is the number of chats holding messages the player has not opened.
	/// </summary>
	public delegate void NewNotificationUpdatedDelegate(int iNewNotifications);
	public NewNotificationUpdatedDelegate onNewNotificationUpdated;
	
	public const float FRIEND_UPDATE_INTERVAL = 5f;
	
	public PlayerStatus playerStatus { get; private set; }
	
	void Awake()
	{
		instance = this;
		playerStatus = PlayerStatus.InMenu;
	}
	
	void Start()
	{
		InvokeRepeating("GetFriendUpdates", FRIEND_UPDATE_INTERVAL, FRIEND_UPDATE_INTERVAL);
	}
	
	private void GetFriendUpdates()
	{
		if (PlayerModel.instance == null || string.IsNullOrEmpty(PlayerModel.instance.authToken) || !ServerController.instance.HasInternet())
		{
			return;
		}
		ServerController.instance.GetFriendUpdates(FriendUpdatesHandler);
	}
	
	private void FriendUpdatesHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		if (!iResult.ContainsKey("updates") || iResult["updates"] == null)
		{
			return;
		}
		foreach (object updateObject in (List<object>)iResult["updates"])
		{
			Dictionary<string, object> update = (Dictionary<string, object>)updateObject;
			Dictionary<string, object> message = update.ContainsKey("message") ? update["message"] as Dictionary<string, object> : null;
			FriendStatusUpdate(GHTool.GetStringFromDict("user", update),
			                   GHTool.GetIntFromDict("status", update, (int)PlayerStatus.Offline),
			                   message != null ? new ChatMessage(message) : null);
		}
	}
	
	/// <summary>
	/// The status the player shows to friends: in the menus or in a race.
	/// </summary>
	public void PlayerStatusUpdate(PlayerStatus iStatus)
	{
		playerStatus = iStatus;
		if (GameModel.isTestMode)
		{
			Debug.Log("Player status: " + iStatus);
		}
	}
	
	/// <summary>
	/// A status update from another player, with the message it carries if any. Someone not yet
	/// known is added as a player who chatted (not a friend). A message marks the chat as new.
	/// </summary>
	public void FriendStatusUpdate(string iUser, int iStatus, ChatMessage iMessage)
	{
		FriendsInfo friendsInfo = FriendsModel.instance.GetFriendsInfo(iUser);
		if (friendsInfo == null)
		{
			friendsInfo = new FriendsInfo(iUser);
			FriendsModel.instance.friendsInfoList.Add(friendsInfo);
		}
		
		friendsInfo.status = iStatus;
		bool gotMessage = iMessage != null;
		if (gotMessage)
		{
			friendsInfo.chatMessages.Add(iMessage);
			friendsInfo.newChat = true;
		}
		
		if (onFriendStatusUpdated != null)
		{
			onFriendStatusUpdated(iUser, iStatus, gotMessage, iMessage);
		}
		if (gotMessage)
		{
			NewNotificationUpdate();
		}
	}
	
	/// <summary>
	/// Tells the listeners how many chats now hold messages not opened (after a message comes or a
	/// chat is read), and saves the chat.
	/// </summary>
	public void NewNotificationUpdate()
	{
		int newNotifications = 0;
		foreach (FriendsInfo friendsInfo in FriendsModel.instance.friendsInfoList)
		{
			if (friendsInfo.newChat)
			{
				newNotifications++;
			}
		}
		if (onNewNotificationUpdated != null)
		{
			onNewNotificationUpdated(newNotifications);
		}
		SaveModel.instance.SaveGame();
	}
}
