using UnityEngine;
using System.Collections.Generic;
using System.IO;
using MiniJSON2;

/// <summary>
/// One save on disk, a JSON object: the new-save token and the last login name of the master
/// save, the player's save string (PlayerModel) and the chat save string (FriendsModel).
/// </summary>
public class SaveFile
{
	private string filePath;

	public string newSaveFileToken { get; private set; }
	public string lastLoginName;
	public string playerInfoSaveString;
	public string playerChatSaveString;

	public SaveFile(string iFilePath)
	{
		filePath = iFilePath;
	}

	/// <summary>
	/// The save at iFilePath, or null when there is none or it cannot be read.
	/// </summary>
	public static SaveFile Read(string iFilePath)
	{
		if (!File.Exists(iFilePath))
		{
			return null;
		}
		Dictionary<string, object> saveDict = Json.Deserialize(File.ReadAllText(iFilePath)) as Dictionary<string, object>;
		if (saveDict == null)
		{
			Debug.LogError("Unreadable save file: " + iFilePath);
			return null;
		}
		SaveFile saveFile = new SaveFile(iFilePath);
		saveFile.newSaveFileToken = GetString("newSaveFileToken", saveDict);
		saveFile.lastLoginName = GetString("lastLoginName", saveDict);
		saveFile.playerInfoSaveString = GetString("playerInfoSaveString", saveDict);
		saveFile.playerChatSaveString = GetString("playerChatSaveString", saveDict);
		return saveFile;
	}

	private static string GetString(string iKey, Dictionary<string, object> iDict)
	{
		if (iDict.ContainsKey(iKey) && iDict[iKey] != null)
		{
			return iDict[iKey].ToString();
		}
		return null;
	}

	/// <summary>
	/// Kept on disk at once, so that it holds for the next start-up. Null and empty are the
	/// same, so clearing a token that was never set writes nothing.
	/// </summary>
	public void SetNewSaveFileToken(string iToken)
	{
		if ((newSaveFileToken ?? string.Empty) == (iToken ?? string.Empty))
		{
			return;
		}
		newSaveFileToken = iToken;
		Write();
	}

	public void Write()
	{
		Dictionary<string, object> saveDict = new Dictionary<string, object>();
		saveDict["newSaveFileToken"] = newSaveFileToken;
		saveDict["lastLoginName"] = lastLoginName;
		saveDict["playerInfoSaveString"] = playerInfoSaveString;
		saveDict["playerChatSaveString"] = playerChatSaveString;

		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		File.WriteAllText(filePath, Json.Serialize(saveDict));
	}
}
