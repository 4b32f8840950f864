using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's achievements as the server reports them: each with its progress and goal. The
/// achievement building syncs them again before it shows them.
/// </summary>
public class AchievementsModel : MonoBehaviour
{
	public static AchievementsModel instance;

	private List<Dictionary<string, object>> achievements = new List<Dictionary<string, object>>();

	void Awake()
	{
		instance = this;
	}

	public void SyncAchievements(List<object> iAchievements)
	{
		achievements.Clear();
		foreach (object achievement in iAchievements)
		{
			achievements.Add((Dictionary<string, object>)achievement);
		}
	}

	public void SyncThenOpenPanel()
	{
		string[] models = new string[] {"achievements"};
		ServerController.instance.SyncPlayerModels(models, new ServerController.ConnectionSuccessfulDelegate(SyncThenOpenPanelHandler), null);
	}

	private void SyncThenOpenPanelHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		SyncAchievements((List<object>)iResult["achievements"]);
		OpenPanel();
	}

	/// <summary>
	/// Fills the panel's bars in order, one achievement each, with its progress out of its goal.
	/// </summary>
	private void OpenPanel()
	{
		GameObject panel = PanelModel.instance.CreatePanel(Resources.Load("Prefabs/AchievementsPanel") as GameObject);
		AchievementBar[] bars = panel.GetComponentsInChildren<AchievementBar>();
		for (int i = 0; i < bars.Length && i < achievements.Count; i++)
		{
			bars[i].SetCurrencyBar(ServerController.GetIntFromResponseData("progress", achievements[i]), ServerController.GetIntFromResponseData("goal", achievements[i]));
		}
	}
}
