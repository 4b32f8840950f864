/*
 * Shows the summary after a bandit race and handles its two buttons. InitializePanel must be
 * called with the outcome. It reads the current thief's gold and bean rewards and picks the
 * success or fail text keys. On success it pays out the rewards and stretches the exit button over
 * the hidden retry button; on failure it prices a retry in diamonds and starts the cross-out
 * animation. UpdatePanel turns the chosen keys into localized text and reruns on each language
 * change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThiefEndRacePanelScript : AlertPanelScript
{
	/*################################### PRIVATE MEMBER VARIABLES ####################################*/
	private string locTitle;
	private string locDescription;
	private string locNoButtonText;
	
	/*##################################### PUBLIC MEMBER VARIABLES ######################################*/
	public SpriteText goldText;
	public SpriteText beanText;

	/// <summary>
	/// Cross marks hidden in Awake and revealed one by one by DoShowCrossouts after a failed race.
	/// </summary>
	public tk2dSprite goldCross1;
	public tk2dSprite goldCross2;
	public tk2dSprite beanCross1;
	public tk2dSprite beanCross2;

	public tk2dSlicedSprite exitButtonSlicedSprite;
	
	public SpriteText diamondText;
	public GameObject diamondCostGO;
	/// <summary>
	/// Retry price in diamonds, set only on failure and left at 0 after a success; 0 or less means
	/// Retry needs no payment.
	/// </summary>
	private int diamondCost;
	
	/*########################################## SETUP ########################################*/
	private string locTitleSuccess = "BANDITS_SUMMARY_TITLE_SUCCESS";
	private string locTitleFail = "BANDITS_SUMMARY_TITLE_FAIL";
	
	private string locDescriptionSuccess = "BANDITS_SUMMARY_DESCRIPTION_SUCCESS";
	private string locDescriptionFail = "BANDITS_SUMMARY_DESCRIPTION_FAIL";
	
	private string locYesButtonText = "RETRY";
	
	private string locNoButtonTextSuccess = "RETURN_TO_MAP";
	private string locNoButtonTextFail = "QUIT";
	
	/*##################################### UNITY EVENT METHODS ######################################*/

	protected override void Awake()
	{
		base.Awake();
		HideCrossOuts();
	}
	
	protected override void UpdateLanguage()
	{
		base.UpdateLanguage();
		UpdatePanel();
	}
	
	/*############################################# METHODS ##########################################*/	

	public void UpdatePanel()
	{
		LocalizationModel localizationModel = LocalizationModel.instance;
		
		// Title
		localizationModel.SetFont(title, LocalizationModel.GHFont.BayformanceBlue, false);
		// The title is handed to GHTool with a max width of 8 instead of being assigned directly.
		GHTool.SizeTextToMaxWidth(title, localizationModel.GetLocalizedString(locTitle), 8f);
		
		// Description
		localizationModel.SetFont(description, LocalizationModel.GHFont.ConsolasGrey, false);
		description.Text = localizationModel.GetLocalizedString(locDescription);
		
		// Yes button text
		localizationModel.SetFontThiefButtons(yesButtonText, LocalizationModel.GHFont.Consolas, false);
		yesButtonText.Text = localizationModel.GetLocalizedString(locYesButtonText);
		
		// No button text
		if (locNoButtonText == locNoButtonTextSuccess)
		{
			localizationModel.SetFontThiefMapButton(noButtonText, LocalizationModel.GHFont.Consolas, false);	
		}
		else
		{
			localizationModel.SetFontThiefButtons(noButtonText, LocalizationModel.GHFont.Consolas, false);	
		}
		
		noButtonText.Text = localizationModel.GetLocalizedString(locNoButtonText);
	}
	
	public void InitializePanel(bool isSuccess)
	{
		string thiefId = (string) GameController.currentRaceSettings.parameters[RaceSettingsParams.thiefID];
		int goldReward = 0;
		int beanReward = 0;
		
		// If the thief id is unknown, both rewards stay 0 and the reward texts keep whatever they
		// showed before.
		if (ThiefModel.allThieves.ContainsKey(thiefId))
		{
			Thief thief = ThiefModel.allThieves[thiefId];
			goldReward = thief.goldReward;
			beanReward = thief.beanReward;
			
			goldText.Text = goldReward.ToString();
			beanText.Text = beanReward.ToString();
		}

		if (isSuccess)
		{
			locTitle = locTitleSuccess;
			locDescription = locDescriptionSuccess;
			locNoButtonText = locNoButtonTextSuccess;
			
			// Change main map button to cover all buttons
			exitButtonSlicedSprite.dimensions = new Vector2(350f, 80f);
			exitButtonSlicedSprite.transform.localPosition = new Vector3 (0f, -6.3f, -0.1f);
			
			// Change main map button box collider
			BoxCollider noBoxColl = noButton.GetComponent<BoxCollider>();
			Vector3 noBoxCollSize = noBoxColl.size;
			noBoxCollSize.x = 6.5f;
			noBoxColl.size = noBoxCollSize;
			
			// Hide retry button
			yesButton.gameObject.SetActive(false);
			
			// Give the player rewards
			Currency newCurrency = new Currency(goldReward, beanReward, 0, 0);
			PlayerModel.instance.AddCurrency(newCurrency, true, false);
		}
		else
		{
			locTitle = locTitleFail;
			locDescription = locDescriptionFail;
			locNoButtonText = locNoButtonTextFail;
			
			// Figure out retry diamond cost
			Currency newCurrency = new Currency(goldReward, beanReward, 0, 0);
			// Prices the full reward as if bought from nothing, then scales by the server
			// multiplier; e.g. a base of 10 diamonds times 2 gives 20, and the int cast drops any
			// fraction.
			diamondCost = (int)(Currency.CalculateDiamondCost(new Currency(0,0,0,0), newCurrency).Diamonds * ServerVarsModel.diamondCostThiefRetryMultipler);
			// A free retry hides the cost display, and YesButtonHandler then resets the race with
			// no server call.
			if (diamondCost <= 0)
			{
				diamondCostGO.SetActive(false);	
			}
			else
			{
				diamondText.Text = diamondCost.ToString();
			}
			
			// Start crossouts
			StartCoroutine(DoShowCrossouts());
		}

		UpdatePanel();
	}
	
	private IEnumerator DoShowCrossouts()
	{
		// Marks appear 1.0, 1.3, 1.8 and 2.1 seconds after the start, each with a hit sound.
		yield return new WaitForSeconds(1f);
		
		goldCross1.renderer.enabled = true;
		SoundController.instance.PlaySound(SoundEnum.Hit2);
		yield return new WaitForSeconds(0.3f);
		
		goldCross2.renderer.enabled = true;
		SoundController.instance.PlaySound(SoundEnum.Hit2);
		yield return new WaitForSeconds(0.5f);
		
		beanCross1.renderer.enabled = true;
		SoundController.instance.PlaySound(SoundEnum.Hit2);
		yield return new WaitForSeconds(0.3f);
		
		beanCross2.renderer.enabled = true;
		SoundController.instance.PlaySound(SoundEnum.Hit2);
	}
	
	private void HideCrossOuts()
	{
		goldCross1.renderer.enabled = false;
		goldCross2.renderer.enabled = false;
		beanCross1.renderer.enabled = false;
		beanCross2.renderer.enabled = false;
	}

	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		
		// Buy the retry
		if (diamondCost > 0)
		{
			if (PlayerModel.instance.TrySpendDiamond(diamondCost, "ThiefRetry"))
			{
				ServerController.instance.SpendDiamonds(diamondCost, SpendRetryDiamondsSuccessful, SpendRetryDiamondsFailed);
				// Disabled while the server request is pending so another tap cannot spend again;
				// the failure callback turns it back on.
				yesButton.enabled = false;
			}
		}
		else
		{
			SpendRetryDiamondsSuccessful(null, null);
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
		// Shows the server error code in an alert, and the panel stays up so Retry can be pressed
		// again.
		PanelModel.instance.CreateAlertPanel("ERROR", iErrorCode);
		
		// Reset yesButton
		yesButton.enabled = true;
	}

	protected override void NoButtonHandler (tk2dButton iButton)
	{
		base.NoButtonHandler(iButton);
		
		// Back to map
		RaceController.instance.QuitRace(false);
		
		// Destroy panel
		Destroy();
	}

}
