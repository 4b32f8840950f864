using UnityEngine;

/// <summary>
/// The chat side of friends: the player's own status, and the status and messages that arrive
/// from friends, passed on to whoever listens (town characters, the friends panel).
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
	
	public PlayerStatus playerStatus { get; private set; }
	
	void Awake()
	{
		instance = this;
		playerStatus = PlayerStatus.InMenu;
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
	}
}
