/*
 * Builds the academy upgrade alert. It shows the current and next-level stat and level with arrows
 * between them, the XP reward and the unlock requirement, and two purchase buttons created from
 * prefabs. InitalizePanel loads the AcademyInfo, lays out the text, spawns both buttons through
 * AddButton and wires their presses to UpgradeButtonHandler and InstantButtonHandler. When the
 * required academy level is not yet reached, it sets notUnlocked, greys both buttons and turns the
 * requirement text red. UpdateLanguage reads that flag and the stored AcademyInfo to choose fonts
 * and labels.
 */
using UnityEngine;
using LitJson;

public class AcademyUpgradePanelScript : AlertPanelScript
{
	public tk2dSprite academyIcon;
	public SpriteText academyName;
	public SpriteText requirementText;
	public SpriteText requirementTextLevel;
	public SpriteText academyXPTitle;
	public SpriteText academyXPAmount;
	public SpriteText academyValueTitle;
	public SpriteText academyValueAmount1;
	public SpriteText academyValueAmount2;
	public GameObject academyValueArrow;
	public float arrowWidth = 0.6f;
	public SpriteText levelTitle;
	public SpriteText levelAmount1;
	public SpriteText levelAmount2;
	public GameObject levelArrow;
	public Transform instantButton;
	public Transform upgradeButton;
	public GameObject instantButtonPrefab;
	public GameObject upgradeButtonPrefab;
	
	public AcademyInfo panelAcademyInfo;
	AcademyType academyType;
	PurchaseButtonScript purchaseButtonScript, instantButtonScript;
	
	/// <summary>
	/// Set only when the upgrade is locked, and nothing in this class sets it back to false.
	/// UpdateLanguage uses it to choose between red and grey fonts.
	/// </summary>
	bool notUnlocked;
	
	public void InitalizePanel(AcademyType panelAcademyType)
	{
		academyType = panelAcademyType;
		panelAcademyInfo = AcademyModel.instance.GetAcademyInfo(panelAcademyType);
		if(panelAcademyInfo == null)
		{
			Hide();
			return;
		}
		
		// Hide is called here without returning, so the labels and buttons below are still built
		// for an academy at its maximum level.
		if(panelAcademyInfo.Level == panelAcademyInfo.maxLevel) //max level -- don't show upgrade option
		{
			Hide();
		}
			
		//SetText
		
		this.academyName.Text = LocalizationModel.instance.GetLocalizedString("ACADEMY_TITLE_" + panelAcademyType.ToString());
		this.academyValueAmount1.Text = panelAcademyInfo.CurrentStat.ToString();
		this.academyValueAmount2.Text = panelAcademyInfo.GetStatAtLevel(panelAcademyInfo.Level + 1).ToString();
		
		this.academyXPAmount.Text = panelAcademyInfo.CurrentUpgradeXPReward.ToString();
		
		this.levelAmount1.Text = panelAcademyInfo.Level.ToString();
		this.levelAmount2.Text = (panelAcademyInfo.Level + 1).ToString();
		
		this.requirementText.Text = "Req. Academy Lv." + panelAcademyInfo.CurrentUpgradeUnlockLevel.ToString();
		
		// Each row puts the arrow one arrowWidth past the end of the first number, and the second
		// number one arrowWidth past the arrow. With amount1 at x=1, a width of 0.8 and an
		// arrowWidth of 0.6, the arrow lands at 2.4 and amount2 at 3.0.
		float width = this.academyValueAmount1.TotalWidth;
		Vector3 newPos = this.academyValueArrow.transform.localPosition;
		newPos.x = this.academyValueAmount1.gameObject.transform.localPosition.x + width + this.arrowWidth;
		this.academyValueArrow.transform.localPosition = newPos;
		
		newPos = this.academyValueAmount2.gameObject.transform.localPosition;
		newPos.x = this.academyValueArrow.transform.localPosition.x + this.arrowWidth;
		this.academyValueAmount2.gameObject.transform.localPosition = newPos;
		
		width = this.levelAmount1.TotalWidth;
		newPos = this.levelArrow.transform.localPosition;
		newPos.x = this.levelAmount1.gameObject.transform.localPosition.x + width + this.arrowWidth;
		this.levelArrow.transform.localPosition = newPos;
		
		newPos = this.levelAmount2.gameObject.transform.localPosition;
		newPos.x = this.levelArrow.transform.localPosition.x + this.arrowWidth;
		this.levelAmount2.gameObject.transform.localPosition = newPos;
		
		if(academyIcon != null)
		{
			int spriteID = this.academyIcon.GetSpriteIdByName("Academy" + panelAcademyInfo.academyType.ToString() + "Icon");
			this.academyIcon.spriteId = spriteID;
		}
		
		//upgrade butotn setup
		purchaseButtonScript = AddButton(upgradeButtonPrefab, upgradeButton);
		
		if(purchaseButtonScript != null)
		{
			// The upgrade button shows the gold cost together with the upgrade duration.
			purchaseButtonScript.SetGoldBeanUpgradeCount(panelAcademyInfo.CurrentUpgradeCost, panelAcademyInfo.CurrentUpgradeDuration);
			tk2dButton upgradeButton = purchaseButtonScript.gameObject.GetComponent<tk2dButton>();
			if(upgradeButton != null) 
			{
				upgradeButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(this.UpgradeButtonHandler);
				// Taps on the new button are resolved against the HUD camera, which HUD.Awake
				// takes from its own GameObject.
				upgradeButton.viewCamera = HUD.instance.hudCamera;
			}
		}
		
		//instant button setup
		instantButtonScript = AddButton(instantButtonPrefab, instantButton);
		
		if(instantButtonScript != null)
		{
			// The instant price is derived from both the gold cost and the duration, and only its
			// Diamonds amount is displayed.
			instantButtonScript.SetDiamondInstantCount(Currency.CalculateInstantUpgradeCost(panelAcademyInfo.CurrentUpgradeCost, panelAcademyInfo.CurrentUpgradeDuration).Diamonds);
			tk2dButton instantButton = instantButtonScript.gameObject.GetComponent<tk2dButton>();
			if(instantButton != null) 
			{	
				instantButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate(this.InstantButtonHandler);
				instantButton.viewCamera = HUD.instance.hudCamera;
			}	
		}
		
		//check to see if we're locked out of this upgrade
		if(panelAcademyInfo.CurrentUpgradeUnlockLevel > panelAcademyInfo.LevelToCheckForUnlock)
		{
			// The upgrade is locked when the level it needs exceeds the level the AcademyInfo
			// checks against. The press handlers added above are not removed here, only greyed
			// out.
			notUnlocked = true;
			purchaseButtonScript.GreyOut();
			instantButtonScript.GreyOut();
			// The text is captured before the font change and assigned again after it, so the same
			// string is rendered in the red font.
			string tempText = requirementText.Text;
            LocalizationModel.instance.SetFontAcademyUpgradeTab(requirementText, LocalizationModel.GHFont.ConsolasRed);
			requirementText.Text = tempText;
			
			tempText = requirementTextLevel.Text;
			LocalizationModel.instance.SetFont(requirementTextLevel, LocalizationModel.GHFont.BayformanceRed);
			requirementTextLevel.Text = tempText;
			
			//pulsate the text
			PulsateScript pulsateScript = requirementTextLevel.GetComponent<PulsateScript>();
			if(pulsateScript != null)
			{
				// The pulse is stopped before being started, so each initialization begins a fresh
				// pulse.
				pulsateScript.StopPulsate();
				pulsateScript.StartPulsate();
			}
		}
	}
	
	/// <summary>
	/// Instantiates the prefab, moves it to the anchor's world position, then parents it under the
	/// anchor. Returns the first PurchaseButtonScript found on the instance or its children, or
	/// null when instantiation yields nothing.
	/// </summary>
	PurchaseButtonScript AddButton(GameObject button, Transform buttonTransform)
	{
		GameObject newButton = (GameObject)Instantiate(button);
		if(newButton != null)
		{
			newButton.transform.position = buttonTransform.position;
			newButton.transform.parent = buttonTransform;
			return newButton.GetComponentInChildren<PurchaseButtonScript>();
		}
		return null;
	}
	
	//button callbacks
	private void UpgradeButtonHandler(tk2dButton sender) 
    {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// The panel is dismissed before the upgrade is requested through AcademyModel, and
		// panelAcademyInfo is still read afterwards.
		Destroy();
		if(panelAcademyInfo != null)
			AcademyModel.instance.UpgradeAcademyStat(panelAcademyInfo.academyType);
	}
	
	private void InstantButtonHandler(tk2dButton sender) 
    {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// Follows the same order as the normal upgrade, but the instant upgrade is requested from
		// the AcademyInfo itself instead of from AcademyModel.
		Destroy();
		if(panelAcademyInfo != null)
			panelAcademyInfo.InstantUpgrade();
		
	}
	
	protected override void UpdateLanguage()
	{
		LocalizationModel language = LocalizationModel.instance;
		
		language.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		
		if(notUnlocked)
		{
			language.SetFontAcademyUpgradeTab(requirementText, LocalizationModel.GHFont.ConsolasRed);
		}
		else
		{
			language.SetFontAcademyUpgradeTab(requirementText, LocalizationModel.GHFont.ConsolasGrey);
		}
		
		language.SetFontAcademyUpgradeTab(academyXPTitle, LocalizationModel.GHFont.ConsolasGrey);
		language.SetFontAcademyUpgradeTab(academyValueTitle, LocalizationModel.GHFont.ConsolasGrey);
		language.SetFontAcademyUpgradeTab(levelTitle, LocalizationModel.GHFont.ConsolasGrey);
		
		if(notUnlocked)
		{
			language.SetFont(requirementTextLevel, LocalizationModel.GHFont.BayformanceRed);
		}
		else
		{
			language.SetFont(requirementTextLevel, LocalizationModel.GHFont.BayformanceGrey);
		}
			
		title.Text = language.GetItemName(academyType);
		academyXPTitle.Text = language.GetLocalizedString("XP") + ":";
		academyValueTitle.Text = language.GetLocalizedString("VALUE") + ":";
		levelTitle.Text = language.GetLocalizedString("LEVEL") + ":";
		requirementText.Text = language.GetLocalizedString("REQUIREMENT_BUILDING_AND_LEVEL") + ":";
		// Combines the localized Academy building name with the unlock level, so a level of 5
		// gives the building name followed by " Lv.5".
		requirementTextLevel.Text = language.GetItemName(BuildingID.Academy) + " Lv." + panelAcademyInfo.CurrentUpgradeUnlockLevel.ToString();
	}
}
