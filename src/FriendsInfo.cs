using System.Collections.Generic;

/// <summary>
/// What the game knows of another player met through friends and chat: name, avatar, look,
/// league points and rank, online status and the chat with them. isFriend is false for someone
/// who only chatted.
/// </summary>
public class FriendsInfo
{
	public delegate void FriendsInfoUpdatedDelegate(FriendsInfo iFriendsInfo);
	/// <summary>
	/// Called whenever a player's info is loaded anew.
	/// </summary>
	public static FriendsInfoUpdatedDelegate friendsInfoUpdatedDelegate;
	
	public string playerID { get; private set; }
	public string playerName { get; private set; }
	public string facebookID { get; private set; }
	public int avatarID { get; private set; }
	public bool isFriend { get; private set; }
	public CharacterCustomization playerCustomization { get; private set; }
	public int playerLevel { get; private set; }
	public int rank { get; private set; }
	
	// Status codes as PlayerStatus: 0 offline, 2 online, 6 in a race.
	public int status;
	// True while the chat holds messages the player has not opened.
	public bool newChat;
	public List<ChatMessage> chatMessages = new List<ChatMessage>();
	
	public FriendsInfo(string iPlayerID)
	{
		playerID = iPlayerID;
		playerName = iPlayerID;
	}
	
	/// <summary>
	/// Reads a player as the chat save holds it (FriendsModel.LoadChatSave) or as the server gives
	/// one (FriendsModel.LoadFriend).
	/// </summary>
	public void LoadInfo(Dictionary<string, object> iInfo)
	{
		string name = GHTool.GetStringFromDict("playerName", iInfo);
		playerName = name != null ? name : playerID;
		facebookID = GHTool.GetStringFromDict("facebookID", iInfo);
		avatarID = GHTool.GetIntFromDict("avatarID", iInfo, 0);
		isFriend = GHTool.GetBoolFromDict("isFriend", iInfo, false);
		playerCustomization = (CharacterCustomization)GHTool.GetIntFromDict("characterCustomization", iInfo, 0);
		playerLevel = GHTool.GetIntFromDict("playerLevel", iInfo, 0);
		rank = GHTool.GetIntFromDict("rank", iInfo, 0);
		status = GHTool.GetIntFromDict("status", iInfo, (int)PlayerStatus.Offline);
		// The server's answers hold no chat; the chat kept so far stays.
		newChat = GHTool.GetBoolFromDict("newChat", iInfo, newChat);
		
		if (iInfo.ContainsKey("chatMessages") && iInfo["chatMessages"] != null)
		{
			chatMessages = new List<ChatMessage>();
			foreach (object message in (List<object>)iInfo["chatMessages"])
			{
				chatMessages.Add(new ChatMessage((Dictionary<string, object>)message));
			}
		}
		
		if (friendsInfoUpdatedDelegate != null)
		{
			friendsInfoUpdatedDelegate(this);
		}
	}
	
	/// <summary>
	/// The player as the chat save holds it, read back by LoadInfo.
	/// </summary>
	public Dictionary<string, object> GetSaveInfo()
	{
		Dictionary<string, object> info = new Dictionary<string, object>();
		info["playerID"] = playerID;
		info["playerName"] = playerName;
		info["facebookID"] = facebookID;
		info["avatarID"] = avatarID;
		info["isFriend"] = isFriend;
		info["characterCustomization"] = (int)playerCustomization;
		info["playerLevel"] = playerLevel;
		info["rank"] = rank;
		info["status"] = status;
		info["newChat"] = newChat;
		List<object> messages = new List<object>();
		foreach (ChatMessage message in chatMessages)
		{
			messages.Add(message.GetSaveData());
		}
		info["chatMessages"] = messages;
		return info;
	}
}
