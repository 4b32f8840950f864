/*
 * Shows a stage summary popup built on AlertPanelScript. LoadSummary looks up the stage's rewards,
 * fills in the gold, beans, gems, per-place points and progress, and then calls UpdatePanel to
 * apply localized fonts and labels. The yes button starts the stage, as a boss stage when
 * NarratorModel says so, and a button shown only in test mode calls PlayCampaign with true.
 * UpdateLanguage re-runs UpdatePanel so the labels follow language changes.
 */
using UnityEngine;

public class LevelSummary : AlertPanelScript
{
    private int levelID;

    private string panelTitle = "STAGE_SUMMARY";
    private string panelDescription = string.Empty;

    private string panelYesButtonText = "PLAY";
    private string panelNoButtonText = "CANCEL";

    private string panelStageLabel = "STAGE";
    private string panelRewardLabel = "REWARDS";

    public tk2dButton singlePlayerButton;

    public SpriteText stageLabel;
    public SpriteText rewardLabel;

    public SpriteText goldText;
    public SpriteText beanText;
    public SpriteText gemText;
    public SpriteText totalPointsText;

    public SpriteText league4;
    public SpriteText league3;
    public SpriteText league2;
    public SpriteText league1;

    public tk2dSprite goldIcon;
    public tk2dSprite beanIcon;
    public tk2dSprite gemIcon;

    public CurrencyBar leagueBar;

    protected override void Start()
    {
        base.Start();

        // Outside test mode the single-player button is hidden and never wired to a handler.
        if (GameModel.isTestMode)
        {
            singlePlayerButton.ButtonPressedEvent += SinglePlayerButtonHandler;
        } 
        else
        {
            singlePlayerButton.gameObject.SetActive(false);
        }
    }

    public void UpdatePanel()
    {
        LocalizationModel languageModel = LocalizationModel.instance;

        languageModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
        // The title is built from the localized stage label and the level number rather than from
        // a fixed key.
        title.Text = languageModel.GetLocalizedString(panelStageLabel) + " " + levelID;

        languageModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
        description.Text = languageModel.GetLocalizedString(panelDescription);

        languageModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas);
        yesButtonText.Text = languageModel.GetLocalizedString(panelYesButtonText);

        languageModel.SetFont(rewardLabel, LocalizationModel.GHFont.BayformanceBlue);
        GHTool.SizeTextToMaxWidth(rewardLabel, languageModel.GetLocalizedString(panelRewardLabel) + ":", 3.2f);
    }

    public void LoadSummary(int levelID)
    {
        this.levelID = levelID;
        StageReward stageReward = StageRewardModel.GetStageReward(this.levelID);

        // With no reward entry, the value fields keep their previous text and only the localized
        // labels are refreshed.
        if (stageReward != null)
        {
            goldText.Text = stageReward.prizeGold.ToString();
            beanText.Text = stageReward.prizeBeans.ToString();
            gemText.Text = stageReward.gemCount.ToString();

            league1.Text = stageReward.pointsFirstPlace.ToString();
            league2.Text = stageReward.pointsSecondPlace.ToString();
            league3.Text = stageReward.pointsThirdPlace.ToString();
            league4.Text = stageReward.pointsFourthPlace.ToString();

            // Progress is shown as current/target, for example 40/100, and the bar gets the same
            // two numbers, with pointsToAdvance cast to int.
            totalPointsText.Text = (PlayerModel.instance.GetCurrentStageProgress() + "/" + stageReward.pointsToAdvance);
            leagueBar.SetCurrencyBar(PlayerModel.instance.GetCurrentStageProgress(), (int)stageReward.pointsToAdvance);

            // A reward of zero hides both its number and its icon.
            if (stageReward.prizeGold == 0)
            {
                goldText.gameObject.SetActive(false);
                goldIcon.gameObject.SetActive(false);
            }

            if (stageReward.prizeBeans == 0)
            {
                beanText.gameObject.SetActive(false);
                beanIcon.gameObject.SetActive(false);
            }

            if (stageReward.gemCount == 0)
            {
                gemText.gameObject.SetActive(false);
                gemIcon.gameObject.SetActive(false);
            }
        }
        UpdatePanel();
    }

    protected override void YesButtonHandler(tk2dButton iButton)
    {    
        // The start sound plays only when click sounds are enabled and energy remains.
        if (playClickSound && EnergyController.instance.CurrentEnergy > 0)
        {
            SoundController.instance.PlaySound(SoundEnum.GoRaceSound, Vector3.zero);
        }

        if (pressButtonDestroyPanel)
        {
            HideAndDestroyPanel();
        }

        // The delegate runs before the stage is launched, after the panel may already have begun
        // hiding.
        if (yesButtonDelegate != null)
        {
            yesButtonDelegate(this);
        }

        // Boss stages take a separate launch path; all other stages call PlayCampaign with false.
        if (NarratorModel.instance.CheckIfStageIsBossStage(levelID))
        {
            GameController.instance.PlayCampaignBossStage(levelID);
        } else
        {
			GameController.instance.PlayCampaign(levelID, false);
        }
    }

    void SinglePlayerButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        // This uses the same launch as the yes button, but with true and no boss check, and then
        // the panel destroys itself.
        GameController.instance.PlayCampaign(levelID, true);
        Destroy();
    }

    protected override void UpdateLanguage()
    {
        base.UpdateLanguage();
        UpdatePanel();
    }
}
