using System.Collections.Generic;

/// <summary>
/// The thieves the server placed on the player's map, by thief ID. The list is static, so it
/// outlives scene loads; it stays null until the first sync.
/// </summary>
public class ThiefModel
{
	public static Dictionary<string, Thief> allThieves;
	
	/// <summary>
	/// Replaces the list with the thieves in the server's reply.
	/// </summary>
	public static void SyncThieves(List<object> iThieves)
	{
		allThieves = new Dictionary<string, Thief>();
		
		if (iThieves == null)
		{
			return;
		}
		
		foreach (object thiefObject in iThieves)
		{
			Thief thief = new Thief((Dictionary<string, object>)thiefObject);
			allThieves[thief.thiefID] = thief;
		}
	}
	
	/// <summary>
	/// A thief raced once is gone, whether it was beaten or not.
	/// </summary>
	public static void RemoveThief(string iThiefID)
	{
		if (allThieves != null)
		{
			allThieves.Remove(iThiefID);
		}
	}
}
