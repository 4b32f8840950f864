/*
 * Holds a player's coins, diamonds and level shifted by a random per-instance offset, and
 * serializes only the token string to JSON. Getters add the offset back and setters subtract it,
 * so reads and writes of real amounts must go through them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;
using System.Security.Cryptography;

public class PlayerInfo 
{
	private int GOODS_OFFSET = 13954;
	
	public PlayerInfo(string iJSONString)
	{
        // Range with int arguments excludes the top, giving 12341 to 113409. Storing -offset makes
        // every getter start at 0.
        GOODS_OFFSET = UnityEngine.Random.Range(12341, 113410);
        coins = -GOODS_OFFSET;
        diamonds = -GOODS_OFFSET;
        level = -GOODS_OFFSET;
        
		// Null, empty or non-object JSON leaves the token null.
		if(iJSONString != null && iJSONString.Length > 0)
		{
            Dictionary<string, object> iDict = Json.Deserialize(iJSONString) as Dictionary<string, object>;

            if (iDict != null) {
                if (iDict.ContainsKey("evtaZoToken"))
                {
                    evtaZoToken = GHTool.GetStringFromDict("evtaZoToken", iDict);
                }
            }
		}
    }
    
    public string evtaZoToken { get; set; }
	
	// ACCESSOR / MUTATOR
	public float coins { get; private set; }
	public float diamonds { get; private set; }
	public int level { get; private set; }

    public string GetJSONString()
	{
        Dictionary<string, object> iDict = new Dictionary<string, object>();
        iDict["evtaZoToken"] = evtaZoToken;
        string iStatsString = Json.Serialize(iDict);

		return iStatsString;
	}



	public float GetCoins()
	{
		return coins + this.GOODS_OFFSET;
	}
	
	public void SetCoins(float iAmount)
	{
		coins = iAmount - this.GOODS_OFFSET;
	}
	
	public float GetDiamonds()
	{
		return diamonds + this.GOODS_OFFSET;
	}
	
	public void SetDiamonds(float iAmount)
	{
		diamonds = iAmount - this.GOODS_OFFSET;
	}
	
	public int GetLevel()
	{
		return level + this.GOODS_OFFSET;
	}
	
	public void SetLevel(int iAmount)
	{
		level = iAmount - this.GOODS_OFFSET;
	}
	
	/// <summary>
	/// Adding straight to the stored value matches adding to the real amount. With offset 20000,
	/// SetCoins(50) stores -19950, AddCoins(10) gives -19940, and GetCoins returns 60.
	/// </summary>
	public void AddCoins(float iCoins)
	{
		coins += iCoins;
	}
	
	public void AddDiamonds(float iDiamonds, bool iIsSpending)
	{
		diamonds += iDiamonds;
	}


	// DEVICE ID
	// set device id
	private string SetDeviceID()
	{
		// UDID
		string deviceID = GHPlugin.GetAdvertisingID();
		
		// remove "-", and make all lower case
		if(deviceID != null && deviceID != string.Empty)
		{
			// The ID is lowercased and its hyphens are removed. A null or empty ID skips this and
			// is returned as is.
			deviceID = deviceID.ToLower();
			deviceID = deviceID.Replace("-", string.Empty);
		}

		return deviceID;
	}
	
	// DEBUG
	public string ToString()
	{
		string debugString = string.Empty;

		return debugString;
	}
}
