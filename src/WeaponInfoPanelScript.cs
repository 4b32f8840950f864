/*
 * Fills the weapon info alert panel for a single weapon. InitalizePanel reads the weapon's
 * WeaponInfo and writes the damage and ring-bonus texts. It then chooses one of three icon states:
 * locked, unavailable or unlocked. UpdateLanguage later uses the stored weaponID to set fonts and
 * fill the localized title, description and level texts.
 */
using UnityEngine;

public class WeaponInfoPanelScript : AlertPanelScript 
{
	public tk2dSprite weaponIcon;
	public GameObject lockIcon;
	
	public SpriteText weaponName;
	public SpriteText weaponDamageTitle;
	public SpriteText weaponDamageAmount;
	public SpriteText weaponDamageRingBonus;
	public SpriteText unlockDescription;
	
	public SpriteText weaponLevelTitle;
	public SpriteText weaponLevel;
	
	private WeaponID weaponID;
	public float lockedAlpha=0.43f;
	public float lockedBlack=0.4375f;
	public float textOffset=0.15f;
	
	public void InitalizePanel(WeaponID panelWeaponID)
	{
		weaponID=panelWeaponID;
		WeaponInfo panelWeaponInfo=WeaponShopModel.instance.GetWeaponInfo(panelWeaponID);
		
		// Without weapon info there is nothing to show, so the panel hides and no fields are
		// written.
		if(panelWeaponInfo==null)
		{
			Hide();
			return;
		}
		
		int bonus = GetRingStatBonus(panelWeaponInfo);
		if (bonus != 0)
		{
			// Shown as " + N" beside the damage; a zero bonus clears the text instead.
			weaponDamageRingBonus.Text = " + " + GetRingStatBonus(panelWeaponInfo);
		}
		else
		{
			weaponDamageRingBonus.Text = string.Empty;
		}
		if(weaponIcon!=null)
		{
			tk2dSprite sprite=GetComponent<tk2dSprite>();
			// Sprite names follow the pattern "Weapon" + ID + "Icon".
			int index=weaponIcon.GetSpriteIdByName("Weapon"+panelWeaponInfo.weaponID+"Icon");
			weaponIcon.spriteId=index;
		}
		
		// Level 0 means the weapon is not yet owned. The damage shown is the damage at BaseLevel
		// rather than the current damage.
		if(panelWeaponInfo.Level==0)
		{
			weaponDamageAmount.Text=panelWeaponInfo.GetDisplayDamageAtLevel(panelWeaponInfo.BaseLevel).ToString();

			// Reposition our damage plus bonus values
			if (bonus != 0)
			{
				// Places the bonus text just after the damage text. Example: damage text at x 1.0
				// with width 0.8 and textOffset 0.15 puts the bonus at x 1.95.
				float offset = weaponDamageAmount.TotalWidth + textOffset;
				float xPos = weaponDamageAmount.gameObject.transform.localPosition.x + offset;
				weaponDamageRingBonus.gameObject.transform.localPosition = new Vector3(xPos, weaponDamageRingBonus.gameObject.transform.localPosition.y, weaponDamageRingBonus.gameObject.transform.localPosition.z);
			}

			// The weapon is locked while its CurrentUpgradeUnlockLevel exceeds
			// LevelToCheckForUnlock. The "[XXX]" placeholder in the unlock message becomes that
			// required level, and the message is sized to a maximum width of 16.
			if(panelWeaponInfo.CurrentUpgradeUnlockLevel>panelWeaponInfo.LevelToCheckForUnlock)
			{
				LocalizationModel.instance.SetFont(unlockDescription, LocalizationModel.GHFont.ConsolasGrey);
				string descriptionText=LocalizationModel.instance.GetLocalizedString("UNLOCK_WEAPON_LEVEL");
				descriptionText=GHTool.ReplaceStringInString(descriptionText, "[XXX]", panelWeaponInfo.CurrentUpgradeUnlockLevel.ToString());
				unlockDescription.Text=descriptionText;
				GHTool.SizeTextToMaxWidth(unlockDescription, descriptionText, 16.0f);
				SetWeaponLocked();
			}
			else
			{
				unlockDescription.Text=string.Empty;
				// Unowned but not level-locked: the icon is dimmed, with no lock icon and no
				// unlock message.
				SetWeaponUnavailable();
			}
		}
		else
		{
			weaponDamageAmount.Text=panelWeaponInfo.CurrentDisplayDamage.ToString();
			
			// Reposition our damage plus bonus values
			if (bonus != 0)
			{
				float offset = weaponDamageAmount.TotalWidth + textOffset;
				float xPos = weaponDamageAmount.gameObject.transform.localPosition.x + offset;
				weaponDamageRingBonus.gameObject.transform.localPosition = new Vector3(xPos, weaponDamageRingBonus.gameObject.transform.localPosition.y, weaponDamageRingBonus.gameObject.transform.localPosition.z);
			}
			unlockDescription.Text=string.Empty;
			SetWeaponUnlocked();
		}
	}
	
	/// <summary>
	/// Locked and unavailable apply the same dim tint. Only locked also shows the lock icon.
	/// </summary>
	public void SetWeaponLocked()
	{
		if(lockIcon!=null)
		{
			lockIcon.SetActive(true);
		}
		
		if(weaponIcon!=null)
		{
			Color newColor=weaponIcon.color;
			// RGB is set to 0.4375 at alpha 0.43, a dark semi-transparent grey; SetWeaponUnlocked
			// restores plain white.
			newColor.a=lockedAlpha;
			newColor.r=lockedBlack;
			newColor.g=lockedBlack;
			newColor.b=lockedBlack;
			weaponIcon.color=newColor;
		}
	}
	
	public void SetWeaponUnavailable()
	{
		if(lockIcon!=null)
		{
			lockIcon.SetActive(false);
		}
		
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
	
	public void SetWeaponUnlocked()
	{
		if(lockIcon!=null)
		{
			lockIcon.SetActive(false);
		}
		
		if(weaponIcon!=null)
		{
			weaponIcon.color=Color.white;
		}
	}
	/// <summary>
	/// Multiplies the ring bonus for the weapon's type by CurrentDisplayDamage and truncates the
	/// result to an int. Types outside the five listed give 0. Example: a bonus of 0.25 on damage
	/// 30 gives 7.5, returned as 7.
	/// </summary>
	private int GetRingStatBonus(WeaponInfo panelWeaponInfo)
	{
		float ringPlusDamage = 0;
		if (panelWeaponInfo.weaponType == WeaponType.MeleeBoost)
		{
			ringPlusDamage = PlayerModel.instance.GetRingBonus(RingStatType.MeleeBoostDamage)*panelWeaponInfo.CurrentDisplayDamage;
		}
		else if (panelWeaponInfo.weaponType == WeaponType.Special)
		{
			ringPlusDamage = PlayerModel.instance.GetRingBonus(RingStatType.SpecialDamage)*panelWeaponInfo.CurrentDisplayDamage;

		}
		else if (panelWeaponInfo.weaponType == WeaponType.StrongProjectile)
		{
			ringPlusDamage = PlayerModel.instance.GetRingBonus(RingStatType.StrongProjectileDamage)*panelWeaponInfo.CurrentDisplayDamage;
		}
		else if (panelWeaponInfo.weaponType == WeaponType.Trap)
		{
			ringPlusDamage = PlayerModel.instance.GetRingBonus(RingStatType.TrapDamage)*panelWeaponInfo.CurrentDisplayDamage;
		}
		else if (panelWeaponInfo.weaponType == WeaponType.WeakProjectile)
		{
			ringPlusDamage = PlayerModel.instance.GetRingBonus(RingStatType.WeakProjectileDamage)*panelWeaponInfo.CurrentDisplayDamage;
		}
		return (int)ringPlusDamage;
	}
	
	protected override void UpdateLanguage()
	{
		// Relies on weaponID having been set by InitalizePanel.
		LocalizationModel locModel=LocalizationModel.instance;
		locModel.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		locModel.SetFontWeaponInfoDescription(description, LocalizationModel.GHFont.ConsolasGrey, weaponID);
		locModel.SetFont(weaponDamageTitle, LocalizationModel.GHFont.ConsolasGrey);
		locModel.SetFont(weaponLevelTitle, LocalizationModel.GHFont.ConsolasGrey);
		
		title.Text=locModel.GetItemName(weaponID);
		description.Text=locModel.GetLocalizedString("WEAPON_DESCRIPTION_"+weaponID);
		weaponDamageTitle.Text=locModel.GetLocalizedString("DAMAGE")+":";
		WeaponInfo panelWeaponInfo=WeaponShopModel.instance.GetWeaponInfo(weaponID);
		// Unowned weapons show no level line; both level texts are cleared.
		if(panelWeaponInfo.Level==0)
		{
			weaponLevelTitle.Text=string.Empty;
			weaponLevel.Text=string.Empty;
		}
		else
		{
			weaponLevelTitle.Text=locModel.GetLocalizedString("LEVEL")+":";
			weaponLevel.Text=panelWeaponInfo.Level.ToString();
		}
	}
	
}
