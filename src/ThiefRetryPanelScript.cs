/*
 * Asks whether to pay to retry a lost bandit race. Start looks up the current race's thief, shows
 * its gold and bean rewards, and prices the retry as the diamond cost of those rewards times a
 * server multiplier. Retry charges the diamonds locally and through the server, then resets the
 * race; No quits to the map. UpdatePanel fills the localized text and reruns on language changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThiefRetryPanelScript : AlertPanelScript
{
	/*################################### PRIVATE MEMBER VARIABLES ####################################*/
	public SpriteText rewardLabel;
	public SpriteText rewardGoldText;
	public SpriteText rewardBeanText;
	
	public SpriteText diamondText;
	public GameObject diamondCostGO;
	private int diamondCost;
	
	private string panelTitle = "BANDIT";
	private string panelDescription = "BANDIT_RETRY_DESC";
	
	private string panelYesButtonText = "RETRY";
	private string panelNoButtonText = "NO";

	private string panelRewardLabel = "REWARD";

	/*############################################# METHODS ##########################################*/	
	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		
		// Title
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
		// Joins the two localized strings with no separator, the second upper-cased.
		title.Text = localizationModel.GetLocalizedString(panelTitle) + localizationModel.GetLocalizedString(panelYesButtonText).ToUpper();
		
		// Description
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasBlue, false);
		description.Text = localizationModel.GetLocalizedString(panelDescription);
		
		// Yes button text
		localizationModel.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text = localizationModel.GetLocalizedString(panelYesButtonText).ToUpper();
		
		// No button text
		localizationModel.SetFont(noButtonText, LocalizationModel.GHFont.Consolas, false);
		noButtonText.Text = localizationModel.GetLocalizedString(panelNoButtonText);
		
		// Reward Label
		localizationModel.SetFont(rewardLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		rewardLabel.Text = localizationModel.GetLocalizedString(panelRewardLabel) + ":";
	}
	
	
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}
	
	protected override void Start ()
	{
		base.Start ();
		
		string thiefId = (string) GameController.currentRaceSettings.parameters[RaceSettingsParams.thiefID];
		int goldReward = ThiefModel.allThieves[thiefId].goldReward;
		int beanReward = ThiefModel.allThieves[thiefId].beanReward;
		
		rewardGoldText.Text = goldReward.ToString();
		rewardBeanText.Text = beanReward.ToString();
		
		Currency newCurrency = new Currency(goldReward, beanReward, 0, 0);
		// Same pricing as the end-race panel: a result of zero or less hides the cost and makes
		// Retry free.
		diamondCost = (int)(Currency.CalculateDiamondCost(new Currency(0,0,0,0), newCurrency).Diamonds * ServerVarsModel.diamondCostThiefRetryMultipler);
		if (diamondCost <= 0)
		{
			diamondCostGO.SetActive(false);	
		}
		else
		{
			diamondText.Text = diamondCost.ToString();
		}
		
		UpdatePanel();
	}
	
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		
		// Buy the retry
		if (diamondCost > 0)
		{
			if (PlayerModel.instance.TrySpendDiamond(diamondCost, "ThiefRetry"))
			{
				// The local charge comes first; the server call follows, and its success callback
				// resets the race.
				ServerController.instance.SpendDiamonds(diamondCost, SpendRetryDiamondsSuccessful, SpendRetryDiamondsFailed);
			}
		}
		else
		{
			// Free retry: the race is reset straight away with no server call.
			SpendRetryDiamondsSuccessful();	
		}
	}
	
	public void SpendRetryDiamondsSuccessful(Dictionary<string, object> iResult = null, object iSenderID = null)
	{
		// Setup new race
		RaceController.instance.ResetRace();
		
		// Destroy panel
		Destroy();
	}
	
	public void SpendRetryDiamondsFailed(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult=null, object iSenderID = null)
	{
		// On server failure only the error code is logged, and the panel stays open.
		Debug.LogError(iErrorCode);
	}
	
	protected override void NoButtonHandler(tk2dButton iButton)
	{
		base.NoButtonHandler(iButton);
		
		// Back to map
		RaceController.instance.QuitRace(false);
		
		// Destroy panel
		Destroy();
	}
}
