using UnityEngine;
using System.Collections;

/// <summary>
/// A dungeon run: races in waves against minions, on set stages numbered below zero (wave 1 is
/// stage -1). Winning a wave starts the next, stronger one; losing ends the run.
/// </summary>
public class DungeonModel : MonoBehaviour
{
	public static DungeonModel instance;

	// Seconds between a won wave and the start of the next.
	private const float nextWaveDelay = 3f;

	// The stars collected over the waves of the run.
	private int runStars;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// A minion of the wave iRuleSet is for: one player level stronger for each wave.
	/// </summary>
	public CharacterRaceInfo GetDungeonCharacterRaceInfo(RuleSet iRuleSet, int iIndex)
	{
		int wave = GetWave(iRuleSet);
		int level = CharacterRaceInfo.GetExpectedPlayerLevelByLeaguePoints(PlayerModel.instance.leaguePoints) + wave - 1;
		CharacterRaceInfo result = CharacterRaceInfo.CreateBotCharacterRaceInfoByPlayerLevel(RaceType.Dungeon, level);
		result.displayName = LocalizationModel.instance.GetLocalizedString("CHARACTER_NAME_Minion") + (iIndex + 1);
		return result;
	}

	/// <summary>
	/// The player won the wave: its stars are kept and the next wave starts soon.
	/// </summary>
	public void BeatDungeonLevel(int iStars)
	{
		runStars += iStars;
		int nextWave = GetWave(RaceController.instance.currentRuleSet) + 1;
		NotificationModel.instance.ShowText(LocalizationModel.instance.GetLocalizedString("WAVE") + " " + nextWave, NotificationType.Normal);
		StartCoroutine(StartWaveSoon(nextWave));
	}

	/// <summary>
	/// The player lost the wave: the run is over, and the panel takes the player back to the map.
	/// </summary>
	public void DisplayDungeonLostPanel(int iStars)
	{
		runStars += iStars;
		int wave = GetWave(RaceController.instance.currentRuleSet);
		string description = LocalizationModel.instance.GetLocalizedString("WAVE") + " " + wave + "\n" +
			LocalizationModel.instance.GetLocalizedString("STARS") + " " + runStars;
		PanelModel.instance.CreateAlertPanel(LostPanelClosedHandler, LostPanelClosedHandler,
			LocalizationModel.instance.GetLocalizedString("DUNGEON_LOST"), description);
	}

	private void LostPanelClosedHandler(PanelScript iPanel)
	{
		EndDungeonRun();
		RaceController.instance.QuitRace();
	}

	public void EndDungeonRun()
	{
		StopAllCoroutines();
		runStars = 0;
	}

	private IEnumerator StartWaveSoon(int iWave)
	{
		yield return new WaitForSeconds(nextWaveDelay);
		if (GameController.currentRaceSettings == null || GameController.currentRaceSettings.type != RaceType.Dungeon)
		{
			yield break;
		}
		// The race runs again on the next wave's stage.
		RaceController.instance.currentRuleSet.setStageNumber = -iWave;
		RaceController.instance.ResetRace();
	}

	private static int GetWave(RuleSet iRuleSet)
	{
		return Mathf.Max(1, -iRuleSet.setStageNumber);
	}
}
