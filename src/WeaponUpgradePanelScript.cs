/*
 * Builds the weapon upgrade alert panel. InitalizePanel reads the weapon's WeaponInfo and fills
 * the current and next-level damage, XP reward and level texts. It lays out each "value → arrow →
 * value" row from the text widths. It also instantiates purchase buttons whose press handlers
 * close the panel and then ask the model to upgrade. An unowned weapon gets a single centred
 * unlock-purchase button. An owned weapon also gets an instant diamond button. When the shop level
 * requirement is not met, the buttons are greyed and notUnlocked makes UpdateLanguage use red
 * fonts.
 */
using UnityEngine;

public class WeaponUpgradePanelScript : AlertPanelScript 
{
	public tk2dSprite weaponIcon;
	
	public SpriteText weaponName;
	
	public SpriteText requirementText;
	public SpriteText requirementLevelText;
	
	public SpriteText weaponXPTitle;
	public SpriteText weaponXPAmount;
	
	public SpriteText weaponDamageTitle;
	public SpriteText weaponDamageAmount1;
	public SpriteText weaponDamageAmount2;
	public GameObject damageArrow;
	
	public SpriteText levelTitle;
	public SpriteText levelAmount1;
	public SpriteText levelAmount2;
	public GameObject levelArrow;
	
	public Transform instantButton;
	public Transform upgradeButton;
	public GameObject instantButtonPrefab;
	public GameObject upgradeButtonPrefab;
	
	public WeaponInfo panelWeaponInfo;
	private WeaponID weaponID;
	
	private PurchaseButtonScript purchaseButtonScript;
	private PurchaseButtonScript instantButtonScript;
	/// <summary>
	/// Set by InitalizePanel when the requirement is unmet. UpdateLanguage reads it to choose red
	/// or grey fonts.
	/// </summary>
	private bool notUnlocked=false;
	
	public float lockedAlpha=0.43f;
	public float lockedBlack=0.4375f;
	/// <summary>
	/// Gap used on both sides of the arrow in each row.
	/// </summary>
	public float arrowWidth=0.6f;
	
	public void InitalizePanel(WeaponID panelWeaponID)
	{
		weaponID=panelWeaponID;
		
		panelWeaponInfo=WeaponShopModel.instance.GetWeaponInfo(panelWeaponID);
		
		if(panelWeaponInfo==null)
		{
			Hide();
			return;
		}
		
		// Hide is called here without returning, so the rest of the setup still runs.
		if(panelWeaponInfo.Level==panelWeaponInfo.maxLevel)
		{
			Hide();
		}
		
		weaponName.Text=panelWeaponID.ToString();
		// Damage for the level after the current one, shown to the right of the arrow.
		weaponDamageAmount2.Text=panelWeaponInfo.GetDisplayDamageAtLevel(panelWeaponInfo.Level+1).ToString();
		weaponXPAmount.Text=panelWeaponInfo.CurrentUpgradeXPReward.ToString();
		
		if(weaponIcon!=null)
		{
			int index=weaponIcon.GetSpriteIdByName("Weapon"+panelWeaponInfo.weaponID+"Icon");
			weaponIcon.spriteId=index;
		}
		
		// The upgrade button is created for every weapon. Its press handler and HUD camera are
		// wired only if the prefab carries a tk2dButton.
		purchaseButtonScript=AddButton(upgradeButtonPrefab, upgradeButton);
		if(purchaseButtonScript!=null)
		{
			tk2dButton sprite=purchaseButtonScript.gameObject.GetComponent<tk2dButton>();
			if(sprite!=null)
			{
				sprite.ButtonPressedEvent+=UpgradeButtonHandler;
				sprite.viewCamera=HUD.instance.hudCamera;				
			}
		}	
		float arrowOffset;
		Vector3 newPos=Vector3.zero;
		// Unowned weapon: current damage reads 0 and the button shows the unlock cost. The button
		// is moved to world x 0, and the level row shows BaseUnlockLevel with no arrow or second
		// value.
		if(panelWeaponInfo.Level==0)
		{
			weaponDamageAmount1.Text="0";
			SetWeaponUnavailable();
			if(purchaseButtonScript!=null)
			{
				purchaseButtonScript.SetGoldBeanPurchaseCount(panelWeaponInfo.CurrentUpgradeCost);
				newPos=purchaseButtonScript.gameObject.transform.position;
				newPos.x=0.0f;
				purchaseButtonScript.gameObject.transform.position=newPos;
			}
			
			levelAmount1.Text=panelWeaponInfo.BaseUnlockLevel.ToString();
			levelAmount2.Text=string.Empty;
			levelArrow.SetActive(false);
		}
		else
		{
			weaponDamageAmount1.Text=panelWeaponInfo.CurrentDisplayDamage.ToString();
			SetWeaponUnlocked();
			
			if(purchaseButtonScript!=null)
			{
				// Owned weapon: the button shows both the upgrade cost and its duration.
				purchaseButtonScript.SetGoldBeanUpgradeCount(panelWeaponInfo.CurrentUpgradeCost, panelWeaponInfo.CurrentUpgradeDuration);
			}
			
			levelAmount1.Text=panelWeaponInfo.Level.ToString();
			levelAmount2.Text=(panelWeaponInfo.Level+1).ToString();
			
			// Arrow x = first value x + its text width + arrowWidth, and the second value sits
			// another arrowWidth to the right. Example: first value at 2.0 with width 0.5 and
			// arrowWidth 0.6 gives arrow 3.1 and second value 3.7.
			arrowOffset=levelAmount1.TotalWidth;
			newPos=levelArrow.transform.localPosition;
			newPos.x=levelAmount1.gameObject.transform.localPosition.x+arrowOffset+arrowWidth;
			levelArrow.transform.localPosition=newPos;
			newPos=levelAmount2.gameObject.transform.localPosition;
			newPos.x=levelArrow.transform.localPosition.x+arrowWidth;
			levelAmount2.gameObject.transform.localPosition=newPos;
			
			// Only owned weapons get the instant button. Its diamond price comes from
			// CalculateInstantUpgradeCost applied to the normal cost and duration.
			instantButtonScript=AddButton(instantButtonPrefab, instantButton);
			if(instantButtonScript!=null)
			{
				instantButtonScript.SetDiamondInstantCount(Currency.CalculateInstantUpgradeCost(panelWeaponInfo.CurrentUpgradeCost, panelWeaponInfo.CurrentUpgradeDuration).Diamonds);
				
				tk2dButton sprite=instantButtonScript.gameObject.GetComponent<tk2dButton>();
				if(sprite!=null)
				{
					sprite.ButtonPressedEvent+=InstantButtonHandler;
					sprite.viewCamera=HUD.instance.hudCamera;
				}
			}
		}
		
		// The damage row uses the same layout rule as the level row, and it runs for both owned
		// and unowned weapons.
		arrowOffset=weaponDamageAmount1.TotalWidth;
		newPos=damageArrow.transform.localPosition;
		newPos.x=weaponDamageAmount1.gameObject.transform.localPosition.x+arrowOffset+arrowWidth;
		damageArrow.transform.localPosition=newPos;
		newPos=weaponDamageAmount2.gameObject.transform.localPosition;
		newPos.x=damageArrow.transform.localPosition.x+arrowWidth;
		weaponDamageAmount2.gameObject.transform.localPosition=newPos;
		
		// Requirement not met: both buttons, where present, are greyed, and the requirement texts
		// switch to red fonts.
		if(panelWeaponInfo.CurrentUpgradeUnlockLevel>panelWeaponInfo.LevelToCheckForUnlock)
		{
			notUnlocked=true;
			if(purchaseButtonScript!=null)purchaseButtonScript.GreyOut();
			if(instantButtonScript!=null)instantButtonScript.GreyOut();
			
			// Each text is read before SetFont and written back after it, so its content survives
			// the font change.
			string currentText=requirementText.Text;
			LocalizationModel.instance.SetFont(requirementText, LocalizationModel.GHFont.ConsolasRed);
			requirementText.Text=currentText;
			currentText=requirementLevelText.Text;
			LocalizationModel.instance.SetFont(requirementLevelText, LocalizationModel.GHFont.BayformanceRed);
			requirementLevelText.Text=currentText;

			PulsateScript pulsate=requirementLevelText.GetComponent<PulsateScript>();
			if(pulsate!=null)
			{
				// Stopping before starting restarts the pulse from its beginning.
				pulsate.StopPulsate();
				pulsate.StartPulsate();
			}
		}
	}
	
	public void SetWeaponUnlocked()
	{		
		if(weaponIcon!=null)
		{
			weaponIcon.color=Color.white;
		}
	}
	
	public void SetWeaponUnavailable()
	{		
		if(weaponIcon!=null)
		{
			Color newColor=weaponIcon.color;
			newColor.a=lockedAlpha;
			newColor.r=lockedBlack;
			newColor.g=lockedBlack;
			newColor.b=lockedBlack;
			weaponIcon.color=newColor;
		}
	}
	
	/// <summary>
	/// Instantiates the prefab, moves it to the anchor's world position and parents it under the
	/// anchor. Returns the PurchaseButtonScript found on it or its children, or null.
	/// </summary>
	private PurchaseButtonScript AddButton(GameObject button, Transform buttonTransform)
	{
		GameObject newButton=(GameObject)Instantiate(button);
		if(newButton!=null)
		{
			newButton.transform.position=buttonTransform.position;
			newButton.transform.parent=buttonTransform;
			
			return newButton.GetComponentInChildren<PurchaseButtonScript>();
		}
		return null;
	}
	
	private void UpgradeButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		// The panel is closed before the model call, for both the normal and the instant upgrade.
		HideAndDestroyPanel();
		
		if(panelWeaponInfo!=null)
		{
			WeaponShopModel.instance.UpgradeWeapon(panelWeaponInfo.weaponID);
		}
	}
	
	private void InstantButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		HideAndDestroyPanel();
		
		if(panelWeaponInfo!=null)
		{
			panelWeaponInfo.InstantUpgrade();
		}
	}
	
	protected override void UpdateLanguage()
	{
		LocalizationModel locModel=LocalizationModel.instance;
		locModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		if(notUnlocked)locModel.SetFont(requirementText, LocalizationModel.GHFont.ConsolasRed);
		else locModel.SetFont(requirementText, LocalizationModel.GHFont.ConsolasGrey);
		locModel.SetFont(weaponXPTitle, LocalizationModel.GHFont.ConsolasGrey);
		locModel.SetFont(weaponDamageTitle, LocalizationModel.GHFont.ConsolasGrey);
		locModel.SetFont(levelTitle, LocalizationModel.GHFont.ConsolasGrey);
		if(notUnlocked)locModel.SetFont(requirementLevelText, LocalizationModel.GHFont.BayformanceRed);
		else locModel.SetFont(requirementLevelText, LocalizationModel.GHFont.BayformanceGrey);
		
		title.Text=locModel.GetItemName(weaponID);
		weaponXPTitle.Text=locModel.GetLocalizedString("XP")+":";
		weaponDamageTitle.Text=locModel.GetLocalizedString("DAMAGE")+":";
		
		// Builds the requirement as the shop's localized name plus " Lv." and the required level.
		string buildingNameWithLevel=locModel.GetItemName(BuildingID.WeaponShop)+" Lv."+panelWeaponInfo.CurrentUpgradeUnlockLevel;
		requirementText.Text=locModel.GetLocalizedString("REQUIREMENT_BUILDING_AND_LEVEL")+":";
		requirementLevelText.Text=buildingNameWithLevel;
		levelTitle.Text=locModel.GetLocalizedString("LEVEL")+":";
	}
}
