using UnityEngine;

/// <summary>
/// The summary at the end of a race (not a thief or dungeon race): the place, the stars collected
/// and what the race earned. It opens when the local racer crosses the finish line with the place
/// it crossed in; once the podium has settled the final place (FinalizePosition) the rewards are
/// given: XP for each star collected and, for a win on a campaign stage, the stage's prize.
/// Continue goes back to the map; retry runs the same race again.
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
		Currency prize = new Currency(0, 0, 0, 0);
		if (raceSettings != null && IsStageRace(raceSettings.type) && raceSettings.parameters.ContainsKey(RaceSettingsParams.stage))
		{
			StageReward stageReward = StageRewardModel.GetStageReward((int)raceSettings.parameters[RaceSettingsParams.stage]);
			if (stageReward != null && racePosition == 1)
			{
				prize = new Currency(stageReward.prizeGold, stageReward.prizeBeans, 0, 0);
			}
		}

		xpText.Text = "+" + xp;
		goldText.Text = "+" + prize.Gold;
		beansText.Text = "+" + prize.Beans;

		PlayerModel.instance.AddCurrency(prize, true, true);
		PlayerModel.instance.AddXP(xp);
		SaveModel.instance.SaveGame();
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
		gameObject.SetActive(false);
		GameController.instance.ReplayRace();
	}
}
