using UnityEngine;
using System.Collections;

/// <summary>
/// The game's data files: text documents under Resources (for example "Documents/LeagueRewards").
/// </summary>
public class FileModel : MonoBehaviour
{
	public delegate void AllResourcesSynced();
	
	public static FileModel instance;
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// The text of the resource at iPath (no extension), or null when there is none.
	/// </summary>
	public string LoadTextResource(string iPath)
	{
		TextAsset textAsset = Resources.Load(iPath, typeof(TextAsset)) as TextAsset;
		if(textAsset == null)
		{
			Debug.LogError("FileModel: no text resource at " + iPath);
			return null;
		}
		return textAsset.text;
	}
	
	/// <summary>
	/// Every data file of this build ships with it under Resources, so there is nothing to fetch:
	/// the callback comes on the next frame, as a finished sync would report.
	/// </summary>
	public void SyncAllResources(AllResourcesSynced iAllResourcesSynced)
	{
		StartCoroutine(SyncAllResourcesAction(iAllResourcesSynced));
	}
	
	private IEnumerator SyncAllResourcesAction(AllResourcesSynced iAllResourcesSynced)
	{
		yield return null;
		if(iAllResourcesSynced != null)
		{
			iAllResourcesSynced();
		}
	}
}
