/*
 * Drives one weapon button in the weapon shop. SetWeaponID assigns the weapon and then calls
 * SetUpWeaponButton, which sets the icon sprite and the selection box. It then picks a locked,
 * unavailable or unlocked look from the weapon's level and the shop's level, and decides whether
 * the upgrade arrow shows. Start subscribes to language changes and to the model's weapon-update
 * notice, so the button refreshes itself, and OnDestroy removes both handlers.
 */
using UnityEngine;
using System;

public class WeaponShopButton : MonoBehaviour {
	
	public GameObject levelBox;
	
	public GameObject selectionBox;
	
	public GameObject upgradeArrow;
	
	public GameObject lockIcon;
	
	public GameObject newIcon;
	
	public tk2dSprite weaponIcon;
	
	private DateTime endUpgradeTime;
	
	/// <summary>
	/// These values give the dim grey tint shared by the locked and unavailable states, and
	/// SetWeaponUnlocked restores plain white.
	/// </summary>
	public float lockedAlpha = 0.43f;
	public float lockedBlack = 0.4375f;
	
	public WeaponID buttonWeaponID {get; private set;}
	
	void Start() {
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		
		WeaponShopModel.instance.weaponIDUpdateDelegate += WeaponIDUpdateHandler;
	}
	
	void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		
		WeaponShopModel.instance.weaponIDUpdateDelegate -= WeaponIDUpdateHandler;
	}
	
	public void SetWeaponID(WeaponID buttonID) {
		buttonWeaponID = buttonID;
		SetUpWeaponButton();
	}
	
	public void SetLevel(int level) {
		if(levelBox != null) {
			SpriteText levelText = levelBox.GetComponentInChildren<SpriteText>();
			if(levelText != null) {
				levelText.Text = level.ToString();
			}
		}
	}
	
	public void SetWeaponLocked() {
		if(lockIcon != null) {
			lockIcon.SetActive(true);
		}
		if(weaponIcon != null) {
			Color color = weaponIcon.color;
			color.a = lockedAlpha;
			color.r = lockedBlack;
			color.g = lockedBlack;
			color.b = lockedBlack;
			weaponIcon.color = color;
		}
		if(levelBox != null) {
			levelBox.SetActive(false);
		}
		newIcon.SetActive(false);
	}
	
	public void SetWeaponUnavailable() {
		
		if(lockIcon != null) {
			lockIcon.SetActive(false);
		}
		
		if(weaponIcon != null) {
			Color color = weaponIcon.color;
			color.a = lockedAlpha;
			color.r = lockedBlack;
			color.g = lockedBlack;
			color.b = lockedBlack;
			weaponIcon.color = color;
		}
		
		if(levelBox != null) {
			levelBox.SetActive(false);
		}
		
		// The NEW badge shows only for weapons listed in the panel's newWeapons, and
		// UpdateLanguage then sets its label.
		if(WeaponShopPanel.instance.newWeapons.Contains(buttonWeaponID)) {
			newIcon.SetActive(true);
			UpdateLanguage();
		} else {
			newIcon.SetActive(false);
		}
	}
	
	public void SetWeaponUnlocked() {
		if(lockIcon != null) {
			lockIcon.SetActive(false);
		}
		if(weaponIcon != null) {
			weaponIcon.color = Color.white;
		}
		if(levelBox != null) {
			levelBox.SetActive(true);
		}
	}
	
	public void SetUpWeaponButton() {
		// WeaponID.Null marks a button with no weapon, so nothing is changed.
		if(buttonWeaponID != WeaponID.Null) {
			
			if(weaponIcon != null) {
				tk2dSprite sprite = GetComponent<tk2dSprite>();
				// The sprite is looked up by a name built from the weapon ID, such as "Weapon" +
				// id + "Icon".
				int weaponIconIndex = weaponIcon.GetSpriteIdByName("Weapon" + buttonWeaponID + "Icon");
				weaponIcon.spriteId = weaponIconIndex;
			}
			
			if(WeaponShopPanel.instance.IsWeaponSelected(buttonWeaponID)) {
				SelectWeapon();
			} else {
				UnselectWeapon();
			}
			
			WeaponInfo buttonWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(buttonWeaponID);
			if(buttonWeaponInfo != null) {
				int currentLevel = buttonWeaponInfo.Level;
				// A level of 0 or less means the weapon is not owned. For example, with
				// BaseUnlockLevel 3, a shop at level 2 shows it as locked and a shop at level 3
				// shows it as unavailable.
				if(currentLevel<= 0) {
					if(buttonWeaponInfo.BaseUnlockLevel <= WeaponShopModel.instance.Level) {
						SetWeaponUnavailable();
					} else {
						SetWeaponLocked();
					}
					upgradeArrow.SetActive(false);
				} else {
					SetWeaponUnlocked();
					SetLevel(currentLevel);
					// Owned weapons never show the NEW badge.
					newIcon.SetActive(false);
					// The arrow shows only when the next upgrade's unlock level is reached and the
					// shop is idle; an unlock level of -1 never shows it. For example, unlock
					// level 4 with the shop at level 4 and not busy shows the arrow.
					if( 
							(buttonWeaponInfo.CurrentUpgradeUnlockLevel <= 
							 WeaponShopModel.instance.Level &&
							 buttonWeaponInfo.Level != 0 &&
							 buttonWeaponInfo.CurrentUpgradeUnlockLevel != -1) &&
							upgradeArrow != null &&
							!WeaponShopModel.instance.Busy) {
						upgradeArrow.SetActive(true);
					} else {
						upgradeArrow.SetActive(false);
					}
				}
			} else {
				// Without weapon info, only the level text changes, to 0.
				SetLevel(0);
			}
		}
	}
	
	public void SelectWeapon() {
		if(selectionBox != null) {
			selectionBox.SetActive(true);
		}
	}
	
	public void UnselectWeapon() {
		if(selectionBox != null) {
			selectionBox.SetActive(false);
		}
	}
	
	//-------- Event Handlers ----------//
	void WeaponIDUpdateHandler() {
		// Rerunning the full setup lets level, selection and busy changes in the model reach this
		// button.
		SetUpWeaponButton();
	}
	
	private void UpdateLanguage() {
		if(newIcon != null) {
			SpriteText text = newIcon.GetComponentInChildren<SpriteText>();
			if(text != null) {
				// The font for the current language is set before the localized NEW string is
				// assigned.
				LocalizationModel.instance.SetFont(text, LocalizationModel.GHFont.BayformanceShadow, false);
				text.Text = LocalizationModel.instance.GetLocalizedString("NEW");
			}
		}
	}
}
