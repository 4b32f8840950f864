using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A thief standing on a map stage, as the server sends it: the gold and beans won by beating it,
/// and the server time at which it leaves.
/// </summary>
public class Thief
{
	public string thiefID { get; private set; }
	public int stageID { get; private set; }
	public int goldReward { get; private set; }
	public int beanReward { get; private set; }
	public DateTime expirationTime { get; private set; }
	
	public Thief(Dictionary<string, object> iThiefData)
	{
		thiefID = iThiefData["thief_id"].ToString();
		stageID = int.Parse(iThiefData["stage_id"].ToString());
		goldReward = int.Parse(iThiefData["gold_reward"].ToString());
		beanReward = int.Parse(iThiefData["bean_reward"].ToString());
		// Compared with ServerVarsModel's server time, which is UTC.
		expirationTime = DateTime.Parse(iThiefData["expires_at"].ToString(), CultureInfo.InvariantCulture,
		                                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}
}
