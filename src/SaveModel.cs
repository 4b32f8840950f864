using UnityEngine;
using System.IO;

/// <summary>
/// The save on disk, in the game's data folder (Application.persistentDataPath): one master save
/// file holding the last login name, the new-save token and the player's and the chat's save
/// strings.
/// </summary>
public class SaveModel : MonoBehaviour
{
	public static SaveModel instance;

	private const string MASTER_SAVE_FILE_NAME = "MasterSave.txt";

	// The save found on disk at LoadGame; null when there was none.
	private SaveFile currentSaveFile;
	// The save written from now on: the one found, or a new one.
	private SaveFile masterSaveFile;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Reads the save; true when there is none, so this is a new game.
	/// </summary>
	public bool LoadGame()
	{
		string path = Path.Combine(Application.persistentDataPath, MASTER_SAVE_FILE_NAME);
		currentSaveFile = SaveFile.Read(path);
		masterSaveFile = currentSaveFile;
		if (masterSaveFile == null)
		{
			masterSaveFile = new SaveFile(path);
		}
		return currentSaveFile == null;
	}

	public SaveFile GetLatestMasterSaveFile()
	{
		return masterSaveFile;
	}

	/// <summary>
	/// The save this game started from or has since written; null when there is none yet.
	/// </summary>
	public SaveFile GetCurrentSaveFile()
	{
		return currentSaveFile;
	}

	public string GetLastLoginName()
	{
		if (masterSaveFile.lastLoginName == null)
		{
			return string.Empty;
		}
		return masterSaveFile.lastLoginName;
	}

	/// <summary>
	/// Writes the player and the chat (friends, their messages, pins) as they are now.
	/// </summary>
	public void SaveGame()
	{
		if (PlayerModel.instance.loginName != null)
		{
			masterSaveFile.lastLoginName = PlayerModel.instance.loginName;
		}
		masterSaveFile.playerInfoSaveString = PlayerModel.instance.GetPlayerSaveString();
		if (FriendsModel.instance != null)
		{
			masterSaveFile.playerChatSaveString = FriendsModel.instance.GetChatSaveString();
		}
		masterSaveFile.Write();
		currentSaveFile = masterSaveFile;
	}
}
