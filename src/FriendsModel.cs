using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The players known through friends and chat, loaded from the chat save. The chat save is a
/// JSON object:
/// "friends": a list of players, each with playerID, playerName, facebookID, avatarID, isFriend,
///   characterCustomization, playerLevel, rank, status, newChat and chatMessages (a list of
///   sender, text, time);
/// "pinnedFriends": the IDs of the friends pinned in the friends panel;
/// "raceFriends": the IDs of the friends last raced with.
/// </summary>
public class FriendsModel : MonoBehaviour
{
	public static FriendsModel instance;
	
	public List<FriendsInfo> friendsInfoList = new List<FriendsInfo>();
	public List<FriendsInfo> pinnedFriendsList = new List<FriendsInfo>();
	public List<FriendsInfo> raceFriendsList = new List<FriendsInfo>();
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Null when the player is not known.
	/// </summary>
	public FriendsInfo GetFriendsInfo(string iPlayerID)
	{
		foreach (FriendsInfo friendsInfo in friendsInfoList)
		{
			if (friendsInfo.playerID == iPlayerID)
			{
				return friendsInfo;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A player already known keeps the same FriendsInfo, loaded anew, so town characters showing
	/// them update. A null save (none written yet) leaves everything as it is.
	/// </summary>
	public void LoadChatSave(Dictionary<string, object> iChatSave)
	{
		if (iChatSave == null)
		{
			return;
		}
		
		List<FriendsInfo> newFriendsInfoList = new List<FriendsInfo>();
		if (iChatSave.ContainsKey("friends") && iChatSave["friends"] != null)
		{
			foreach (object friendObject in (List<object>)iChatSave["friends"])
			{
				Dictionary<string, object> friendData = (Dictionary<string, object>)friendObject;
				string playerID = GHTool.GetStringFromDict("playerID", friendData);
				
				FriendsInfo friendsInfo = GetFriendsInfo(playerID);
				if (friendsInfo == null)
				{
					friendsInfo = new FriendsInfo(playerID);
				}
				friendsInfo.LoadInfo(friendData);
				newFriendsInfoList.Add(friendsInfo);
			}
		}
		friendsInfoList = newFriendsInfoList;
		
		pinnedFriendsList = GetFriendsByID(iChatSave, "pinnedFriends");
		raceFriendsList = GetFriendsByID(iChatSave, "raceFriends");
	}
	
	/// <summary>
	/// A player as the server gives one (ServerController.AddFriend): a known player is loaded anew,
	/// keeping the chat; a new one is added to the known players.
	/// </summary>
	public FriendsInfo LoadFriend(Dictionary<string, object> iInfo)
	{
		string playerID = GHTool.GetStringFromDict("playerID", iInfo);
		FriendsInfo friendsInfo = GetFriendsInfo(playerID);
		if (friendsInfo == null)
		{
			friendsInfo = new FriendsInfo(playerID);
			friendsInfoList.Add(friendsInfo);
		}
		friendsInfo.LoadInfo(iInfo);
		return friendsInfo;
	}
	
	/// <summary>
	/// The chat save as LoadChatSave reads it (SaveModel.SaveGame writes it).
	/// </summary>
	public string GetChatSaveString()
	{
		List<object> friends = new List<object>();
		foreach (FriendsInfo friendsInfo in friendsInfoList)
		{
			friends.Add(friendsInfo.GetSaveInfo());
		}
		Dictionary<string, object> chatSave = new Dictionary<string, object>();
		chatSave["friends"] = friends;
		chatSave["pinnedFriends"] = pinnedFriendsList.ConvertAll(friendsInfo => (object)friendsInfo.playerID);
		chatSave["raceFriends"] = raceFriendsList.ConvertAll(friendsInfo => (object)friendsInfo.playerID);
		return MiniJSON2.Json.Serialize(chatSave);
	}
	
	// IDs that name no known player are dropped.
	private List<FriendsInfo> GetFriendsByID(Dictionary<string, object> iChatSave, string iKey)
	{
		List<FriendsInfo> result = new List<FriendsInfo>();
		if (iChatSave.ContainsKey(iKey) && iChatSave[iKey] != null)
		{
			foreach (object playerID in (List<object>)iChatSave[iKey])
			{
				FriendsInfo friendsInfo = GetFriendsInfo(playerID.ToString());
				if (friendsInfo != null && !result.Contains(friendsInfo))
				{
					result.Add(friendsInfo);
				}
			}
		}
		return result;
	}
}
