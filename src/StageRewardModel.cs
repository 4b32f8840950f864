using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rewards of each campaign stage, read once from the StageRewards table (Documents/StageRewards):
/// a header row, then one row a stage with the columns
/// Stage ID, Gold, Beans, Gems, Points 1st, Points 2nd, Points 3rd, Points 4th, Points To Advance.
/// </summary>
public static class StageRewardModel
{
	private static Dictionary<int, StageReward> allStageRewards;

	/// <summary>
	/// The rewards of stage iStageID, or null when the table has no row for it.
	/// </summary>
	public static StageReward GetStageReward(int iStageID)
	{
		if (allStageRewards == null)
		{
			Initialize();
		}

		StageReward stageReward;
		if (allStageRewards.TryGetValue(iStageID, out stageReward))
		{
			return stageReward;
		}
		return null;
	}

	private static void Initialize()
	{
		allStageRewards = new Dictionary<int, StageReward>();
		string fileString = FileModel.instance.LoadTextResource("Documents/StageRewards");
		if (fileString == null)
		{
			Debug.LogError("Can't load StageRewards.txt");
			return;
		}

		string[] fileStringArray = fileString.Split(new char[] { '\n' });
		// Row 0 is the header.
		for (int fileRow = 1; fileRow < fileStringArray.Length; fileRow++)
		{
			string stringRow = fileStringArray[fileRow];
			if (stringRow.Trim() == string.Empty)
				continue;

			string[] rowArray = GHTool.ParseRow(stringRow);
			int stageID;
			if (!int.TryParse(rowArray[0].Trim(), out stageID))
				continue;

			StageReward stageReward = new StageReward(
				stageID,
				System.Convert.ToInt32(rowArray[1]),
				System.Convert.ToInt32(rowArray[2]),
				System.Convert.ToInt32(rowArray[3]),
				System.Convert.ToInt32(rowArray[4]),
				System.Convert.ToInt32(rowArray[5]),
				System.Convert.ToInt32(rowArray[6]),
				System.Convert.ToInt32(rowArray[7]),
				System.Convert.ToInt32(rowArray[8]));

			// The first row of a stage wins.
			if (!allStageRewards.ContainsKey(stageID))
			{
				allStageRewards.Add(stageID, stageReward);
			}
		}
	}
}
