/*
 * Offers a bandit race for a map stage before it is played. InitalizePanel stores the stage and
 * thief ids, shows the rewards, reads the thief's expiration time and starts a once-per-second
 * countdown. UpdatePanel fills the localized labels and reruns on language changes. Play starts
 * the thief race with the stored ids. When the countdown runs out, the play button is hidden and
 * the stage's map button is reset.
 */
using UnityEngine;
using System;

public class ThiefPanelScript : AlertPanelScript 
{
	/*################################### PRIVATE MEMBER VARIABLES ####################################*/
	// To pass on to next panel
	public int stageID;
	public string thiefID;
	
	private string panelTitle = "BANDIT";
	private string panelDescription = string.Empty;
	
	private string panelYesButtonText = "PLAY";
	private string panelNoButtonText = "CANCEL";

	private string panelRewardLabel = "BANDIT_SUMMARY_DESCRIPTION";
	private string panelStolenLabel = "STOLEN_GOOD";
	private string panelTimeLabel = "BANDIT_ESCAPE";

	/*##################################### PUBLIC MEMBER VARIABLES ######################################*/
	public SpriteText rewardLabel;
	public SpriteText rewardGoldText;
	public SpriteText rewardBeanText;
	
	public SpriteText stolenLabel;
	public SpriteText stolenGoldText;
	public SpriteText stolenBeanText;
	
	public SpriteText timeLabel;
	public SpriteText timeText;

	private DateTime expirationTime;

	/*############################################# METHODS ##########################################*/	
	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		
		// Title
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		title.Text = localizationModel.GetLocalizedString(panelTitle);
		
		// Description
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = localizationModel.GetLocalizedString(panelDescription);
		
		// Yes button text
		localizationModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text = localizationModel.GetLocalizedString(panelYesButtonText);
		
		// No button text
		localizationModel.SetFont(noButtonText, LocalizationModel.GHFont.Consolas, false);
		noButtonText.Text = localizationModel.GetLocalizedString(panelNoButtonText);
		
		// Reward Label
		localizationModel.SetFont(rewardLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		rewardLabel.Text = localizationModel.GetLocalizedString(panelRewardLabel);
		
		// Time Label
		localizationModel.SetFont(timeLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		timeLabel.Text = localizationModel.GetLocalizedString(panelTimeLabel);
	}
	
	
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}
	
	/// <summary>
	/// Does not call base: it checks the inherited flags itself, playing the race sound, and then
	/// starts the thief race.
	/// </summary>
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		if (playClickSound) SoundController.instance.PlaySound(SoundEnum.GoRaceSound);
		if (pressButtonDestroyPanel) HideAndDestroyPanel();
		if (yesButtonDelegate != null) yesButtonDelegate.Invoke(this);
		
		// Play the race
		GameController.instance.PlayThiefRace(stageID, thiefID);
	}
	
	public void InitalizePanel(int stageID, string thiefID, int gold, int beans)
	{
		this.stageID = stageID;
		this.thiefID = thiefID;
		
		// Rewards
		rewardGoldText.Text = gold.ToString();
		rewardBeanText.Text = beans.ToString();
		
		// Thief expiration
		expirationTime = ThiefModel.allThieves[thiefID].expirationTime;
		// UpdateTimer is invoked by name, first at once and then every second, until it cancels
		// itself.
		InvokeRepeating("UpdateTimer", 0f, 1.0f);
		
		UpdatePanel();
	}
	
	protected void UpdateTimer()
	{
		TimeSpan ts = expirationTime.Subtract(ServerVarsModel.instance.GetCurrentServerTime());
		
		if (ts.TotalSeconds > 0)
		{			
			// TotalHours lets days roll into hours: 26 h 5 m 9 s shows as 26:05:09. Hours are not
			// padded, so 3 h shows as 3:05:09.
			timeText.Text = string.Format("{0}:{1:d2}:{2:d2}",(int)ts.TotalHours, ts.Minutes, ts.Seconds);
		}
		else
		{
			// Time is up, show the timer as zero and hide the play button
			timeText.Text = "00:00:00";
			yesButton.gameObject.SetActive(false);
			
			// Stop invoking update timer
			CancelInvoke();
			
			// Reset the stage's map button
			Map.instance.mapButtons[stageID].Reset();
		}
	}
}
