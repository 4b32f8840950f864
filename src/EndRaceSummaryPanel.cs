using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The summary at the end of a race (not a thief or dungeon race): the place, the stars collected
/// and what the race earned. It opens when the local racer crosses the finish line with the place
/// it crossed in; once the podium has settled the final place (FinalizePosition) the rewards are
/// given: XP for each star collected and, for a win on a campaign stage, the stage's prize. The
/// result goes to the game server, which keeps it with the place's league points; its answer shows
/// the points and fills its star chest and energy pack boxes.
/// Continue goes back to the map; retry runs the same race again (the summary stays when it is refused).
/// </summary>
public class EndRaceSummaryPanel : MonoBehaviour
{
	public static EndRaceSummaryPanel instance;

	public SpriteText titleText;
	public SpriteText positionText;
	public SpriteText starsText;
	public SpriteText xpText;
	public SpriteText goldText;
	public SpriteText beansText;
	public SpriteText pointsText;
	public StarsRewardBoxScript starsRewardBox;
	public EnergyPackRewardBoxScript energyPackRewardBox;
	public tk2dButton continueButton;
	public tk2dButton retryButton;

	private int racePosition;
	private int raceStars;
	private bool rewardsGiven;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		continueButton.viewCamera = HUD.instance.hudCamera;
		continueButton.ButtonPressedEvent += ContinueButtonHandler;
		retryButton.viewCamera = HUD.instance.hudCamera;
		retryButton.ButtonPressedEvent += RetryButtonHandler;
		gameObject.SetActive(false);
	}

	public void ShowRaceSummaryPanel(int iPosition, int iStars)
	{
		racePosition = iPosition;
		raceStars = iStars;
		rewardsGiven = false;

		gameObject.SetActive(true);
		titleText.Text = LocalizationModel.instance.GetLocalizedString("RACE_SUMMARY");
		starsText.Text = iStars.ToString();
		xpText.Text = string.Empty;
		goldText.Text = string.Empty;
		beansText.Text = string.Empty;
		pointsText.Text = string.Empty;
		ShowPosition();
	}

	/// <summary>
	/// The final place of the local racer; the rewards are given once, for this place.
	/// </summary>
	public void FinalizePosition(int iPosition)
	{
		if (!gameObject.activeSelf || rewardsGiven)
		{
			return;
		}
		racePosition = iPosition;
		ShowPosition();
		GiveRewards();
	}

	private void ShowPosition()
	{
		positionText.Text = LocalizationModel.instance.GetLocalizedString("POSITION_" + racePosition);
	}

	private void GiveRewards()
	{
		rewardsGiven = true;
		GameController.RaceSettings raceSettings = GameController.currentRaceSettings;

		int xp = raceStars;
		int stage = -1;
		int points = 0;
		Currency prize = new Currency(0, 0, 0, 0);
		if (raceSettings != null && IsStageRace(raceSettings.type) && raceSettings.parameters.ContainsKey(RaceSettingsParams.stage))
		{
			stage = (int)raceSettings.parameters[RaceSettingsParams.stage];
			StageReward stageReward = StageRewardModel.GetStageReward(stage);
			if (stageReward != null && racePosition == 1)
			{
				prize = new Currency(stageReward.prizeGold, stageReward.prizeBeans, 0, 0);
			}
			if (stageReward != null)
			{
				points = PointsForPlace(new int[] { stageReward.pointsFirstPlace, stageReward.pointsSecondPlace, stageReward.pointsThirdPlace, stageReward.pointsFourthPlace });
			}
		}
		else if (raceSettings != null && raceSettings.type == RaceType.League)
		{
			points = PointsForPlace(LeaguePointsByPlace());
		}

		xpText.Text = "+" + xp;
		goldText.Text = "+" + prize.Gold;
		beansText.Text = "+" + prize.Beans;

		PlayerModel.instance.AddCurrency(prize, true, true);
		PlayerModel.instance.AddXP(xp);
		SaveModel.instance.SaveGame();
		if (raceSettings != null)
		{
			ServerController.instance.ReportRaceResult(raceSettings.type, stage, racePosition, raceStars, points, prize, xp, RaceResultKept);
		}
	}

	private int PointsForPlace(int[] iPointsByPlace)
	{
		return racePosition >= 1 && racePosition <= iPointsByPlace.Length ? iPointsByPlace[racePosition - 1] : 0;
	}

	/// <summary>
	/// The points of the player's league for 1st to 4th place; below the leagues, those of the first league.
	/// </summary>
	private static int[] LeaguePointsByPlace()
	{
		LeagueRank league = LeagueModel.instance.GetLeagueFromPoints(PlayerModel.instance.leaguePoints);
		LeagueInfo info = LeagueModel.instance.allLeagueInfo[league == LeagueRank.None ? LeagueRank.Bronze1 : league];
		return new int[] { info.pointsPlace1, info.pointsPlace2, info.pointsPlace3, info.pointsPlace4 };
	}

	/// <summary>
	/// The server kept the result: the player takes its league points and gems, the summary shows the points, and the
	/// boxes fill with the stars and energy pack parts from the server's before to its after.
	/// </summary>
	private void RaceResultKept(Dictionary<string, object> iResult, object iSenderID)
	{
		PlayerModel.instance.SyncPlayerModel(iResult, false);
		RingShopModel.instance.SyncGems((Dictionary<string, object>)iResult["gems"]);
		int points = ServerController.GetIntFromResponseData("points", iResult);
		pointsText.Text = (points < 0 ? "" : "+") + points;
		starsRewardBox.StartCoroutine(starsRewardBox.DoStarRewardsAnimation(ServerController.GetIntFromResponseData("stars_before", iResult),
			ServerController.GetIntFromResponseData("stars_after", iResult), raceStars, iResult["chest_gems"] as List<object>));
		energyPackRewardBox.StartCoroutine(energyPackRewardBox.DoPartsRewardsAnimation(ServerController.GetIntFromResponseData("parts_before", iResult),
			ServerController.GetIntFromResponseData("parts_after", iResult), ServerController.GetIntFromResponseData("parts", iResult)));
	}

	private static bool IsStageRace(RaceType iRaceType)
	{
		return iRaceType == RaceType.Campaign || iRaceType == RaceType.CampaignBoss || iRaceType == RaceType.StageSinglePlayer;
	}

	private void ContinueButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		gameObject.SetActive(false);
		RaceController.instance.QuitRace();
	}

	private void RetryButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// Refused (not enough energy), the race's summary stays with its Continue.
		gameObject.SetActive(!GameController.instance.ReplayRace());
	}
}
