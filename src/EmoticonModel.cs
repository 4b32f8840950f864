using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows every emoticon (from Documents/EmoticonInfo: ID, pack), which packs the player owns, and
/// builds emoticon objects from the emoticon prefab. The starting pack, 0, is always owned; the
/// others come from the server's purchased packs.
/// </summary>
public class EmoticonModel : MonoBehaviour
{
	public static EmoticonModel instance;
	
	public const int STARTING_PACK = 0;
	public const int QUICK_CHAT_SLOTS = 4;
	
	// Static so GetEmoticon can answer race RPCs by ID; kept in file order.
	private static Dictionary<string, Emoticon> allEmoticons = new Dictionary<string, Emoticon>();
	private static List<Emoticon> emoticonList = new List<Emoticon>();
	
	private List<int> unlockedPacks = new List<int>();
	private GameObject emoticonPrefab;
	
	void Awake()
	{
		instance = this;
		unlockedPacks.Add(STARTING_PACK);
	}
	
	void Start()
	{
		InitializeEmoticonInfo();
	}
	
	private void InitializeEmoticonInfo()
	{
		string finalPath = "Documents/EmoticonInfo";
		string rawText = FileModel.instance.LoadTextResource(finalPath);
		
		if (rawText == null)
		{
			Debug.LogError("Can't load " + finalPath);
			return;
		}
		
		allEmoticons = new Dictionary<string, Emoticon>();
		emoticonList = new List<Emoticon>();
		
		string[] rawRows = rawText.Split(new char[]{'\n'});
		foreach (string rawRow in rawRows)
		{
			if (rawRow.Trim() == string.Empty) continue;
			
			string[] rowData = GHTool.ParseRow(rawRow);
			
			// Skips the header row, whose first cell is "ID".
			if (rowData[0].Trim() == "ID") continue;
			
			Emoticon emoticon = new Emoticon(rowData[0].Trim(), int.Parse(rowData[1].Trim()));
			allEmoticons[emoticon.emoticonID] = emoticon;
			emoticonList.Add(emoticon);
		}
	}
	
	/// <summary>
	/// Null for an ID the data does not hold.
	/// </summary>
	public static Emoticon GetEmoticon(string iEmoticonID)
	{
		if (iEmoticonID != null && allEmoticons.ContainsKey(iEmoticonID))
		{
			return allEmoticons[iEmoticonID];
		}
		return null;
	}
	
	/// <summary>
	/// Every emoticon, in data order.
	/// </summary>
	public static List<Emoticon> GetAllEmoticons()
	{
		return emoticonList;
	}
	
	public bool IsPackUnlocked(int iPackID)
	{
		return unlockedPacks.Contains(iPackID);
	}
	
	/// <summary>
	/// The emoticon in quick chat slot iSlot: the player's owned emoticons in data order fill the
	/// slots. Null when the player owns fewer emoticons than that.
	/// </summary>
	public Emoticon GetPlayerEmoticon(int iSlot)
	{
		if (iSlot < 0 || iSlot >= QUICK_CHAT_SLOTS)
		{
			return null;
		}
		
		int slot = 0;
		foreach (Emoticon emoticon in emoticonList)
		{
			if (unlockedPacks.Contains(emoticon.packID))
			{
				if (slot == iSlot)
				{
					return emoticon;
				}
				slot++;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A new emoticon object showing iEmoticon, or null when there is no emoticon or no prefab.
	/// </summary>
	public GameObject CreateEmoticon(Emoticon iEmoticon)
	{
		if (iEmoticon == null)
		{
			return null;
		}
		
		if (emoticonPrefab == null)
		{
			emoticonPrefab = Resources.Load("Prefabs/EmoticonPrefab") as GameObject;
			if (emoticonPrefab == null)
			{
				return null;
			}
		}
		
		GameObject emoticonGO = Instantiate(emoticonPrefab) as GameObject;
		emoticonGO.GetComponent<EmoticonScript>().emoticonInfo = iEmoticon;
		return emoticonGO;
	}
	
	/// <summary>
	/// Server entries are parsed through ToString, so both numbers and numeric strings are
	/// accepted. The starting pack stays owned.
	/// </summary>
	public void SyncUnlockedEmoticonPacks(List<object> iPurchasedPacks)
	{
		unlockedPacks = new List<int>();
		unlockedPacks.Add(STARTING_PACK);
		
		if (iPurchasedPacks == null)
		{
			return;
		}
		
		foreach (object pack in iPurchasedPacks)
		{
			int packID = int.Parse(pack.ToString());
			if (!unlockedPacks.Contains(packID))
			{
				unlockedPacks.Add(packID);
			}
		}
	}
}
