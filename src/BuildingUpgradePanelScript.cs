/*
 * Drives the pop-up that offers to upgrade one building: the Academy, Gold Vault, Monster Shop,
 * Ring Shop or Weapon Shop. InitalizePanel must be called once after the panel exists. It clones
 * the two purchase buttons, reads cost, duration, XP, capacity and unlock requirement from that
 * building's model singleton, and lays out the "current → next" number rows. It then fills the
 * unlock icons and the localized text. Pressing either button closes the panel and asks the same
 * model for a timed or instant upgrade, so panelBuildingID links setup to the handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingUpgradePanelScript : AlertPanelScript
{

		public tk2dSprite buildingIcon;
		public SpriteText buildingName;
		public SpriteText requirementText;
		public SpriteText requirementLevelText;
		public SpriteText buildingXPTitle;
		public SpriteText buildingXPAmount;
		public GameObject capacity;
		public SpriteText capacityTitle;
		public SpriteText capacityAmount1;
		public SpriteText capacityAmount2;
		public GameObject capacityArrow;
		public GameObject unlockGameObject;
		public SpriteText unlockText;
		public GameObject unlockBox1;
		public GameObject unlockBox2;
		public GameObject unlockBox3;
		public tk2dSprite unlockIcon1;
		public tk2dSprite unlockIcon2;
		public tk2dSprite unlockIcon3;
		public SpriteText ringUnlockText;
		public SpriteText levelTitle;
		public SpriteText levelAmount1;
		public SpriteText levelAmount2;
		public GameObject levelArrow;
		/// <summary>
		/// Anchor transforms where AddButton places the cloned instant and upgrade button prefabs.
		/// </summary>
		public Transform instantButton;
		public Transform upgradeButton;
		public GameObject instantButtonPrefab;
		public GameObject upgradeButtonPrefab;

		/// <summary>
		/// Horizontal gap in local units put both between the first number and its arrow and
		/// between the arrow and the second number.
		/// </summary>
		public float arrowWidth = 0.6f;
	
		/// <summary>
		/// Set only by InitalizePanel; the image setup, both button handlers and UpdateLanguage all
		/// branch on it.
		/// </summary>
		private BuildingID panelBuildingID;
		private PurchaseButtonScript purchaseButtonScript;
		private PurchaseButtonScript instantButtonScript;
	
		/// <summary>
		/// Set by SetNotUnlocked while the building's model is read; UpdateLanguage then picks red
		/// rather than grey fonts for the requirement labels.
		/// </summary>
		private bool notUnlocked = false;
	
		/// <summary>
		/// Each building branch runs the same steps in the same order. It reads the level, fills
		/// the XP reward, shows or hides the capacity row, sets the gold/bean cost and duration on
		/// the upgrade button, and sets the diamond cost on the instant button. It then greys both
		/// buttons when the requirement is not yet met. The number rows, icon and text are laid out
		/// after the branch, so they see the values it set. UpdateLanguage must run last, because
		/// its font colours depend on notUnlocked.
		/// </summary>
		public void InitalizePanel (BuildingID panelBuildingID)
		{
				this.panelBuildingID = panelBuildingID;
		
				// Button handlers are attached here, before any building data is read, so a press
				// is always routed to UpgradeButtonHandler or InstantButtonHandler for
				// panelBuildingID.
				this.purchaseButtonScript = this.AddButton (this.upgradeButtonPrefab, this.upgradeButton);
		
				if (this.purchaseButtonScript != null) {
						tk2dButton button = this.purchaseButtonScript.gameObject.GetComponent<tk2dButton> ();

						if (button != null) {
								button.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.UpgradeButtonHandler);
								// The press is tested against the HUD camera, the camera that
								// renders this panel.
								button.viewCamera = HUD.instance.hudCamera;
						}
				}
		
				this.instantButtonScript = this.AddButton (this.instantButtonPrefab, this.instantButton);

				if (this.instantButtonScript != null) {
						tk2dButton button = this.instantButtonScript.gameObject.GetComponent<tk2dButton> ();
		
						if (button != null) {
								button.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.InstantButtonHandler);
								button.viewCamera = HUD.instance.hudCamera;
						}
				}
		
				// Stays 0 if panelBuildingID matches none of the five branches, so the level row
				// would then read "0 → 1".
				int level = 0;
		
				if (panelBuildingID == BuildingID.Academy) {
						level = AcademyModel.instance.Level;
			
						if (level == AcademyModel.instance.maxLevel) {
								HideAndDestroyPanel ();
						}
			
						this.buildingXPAmount.Text = AcademyModel.instance.CurrentUpgradeXPReward.ToString ();
			
						this.capacity.SetActive (false);
			
						if (this.purchaseButtonScript != null) {
								this.purchaseButtonScript.SetGoldBeanUpgradeCount (AcademyModel.instance.CurrentUpgradeCost, AcademyModel.instance.CurrentUpgradeDuration);
						}
			
						if (this.instantButtonScript != null) {
								// The diamond price comes from the same cost and duration shown on
								// the gold/bean button, as computed by
								// Currency.CalculateInstantUpgradeCost.
								this.instantButtonScript.SetDiamondInstantCount (Currency.CalculateInstantUpgradeCost (AcademyModel.instance.CurrentUpgradeCost, AcademyModel.instance.CurrentUpgradeDuration).Diamonds);
						}
			
						// The upgrade is locked when the level it requires exceeds the level the
						// model checks against, and both buttons are then greyed out.
						if (AcademyModel.instance.CurrentUpgradeUnlockLevel > AcademyModel.instance.LevelToCheckForUnlock) {
								this.SetNotUnlocked ();
						}
						
				}else if (panelBuildingID == BuildingID.GoldVault) {
						level = GoldVaultModel.instance.Level;
			
						if (level == GoldVaultModel.instance.maxLevel) {
								HideAndDestroyPanel ();
						}
			
						this.buildingXPAmount.Text = GoldVaultModel.instance.CurrentUpgradeXPReward.ToString ();
			
						// Only the Gold Vault and the Monster Shop show a capacity row; the other
						// three hide it and reuse its position for the requirement text in
						// UpdateLanguage.
						this.capacity.SetActive (true);
			
						this.capacityAmount1.Text = GoldVaultModel.instance.CurrentGoldCapacity.ToString ();
			
						// The entry of goldCapacities at index Level is shown right of the arrow
						// as the capacity after the upgrade.
						this.capacityAmount2.Text = GoldVaultModel.instance.goldCapacities [GoldVaultModel.instance.Level].ToString ();
			
						if (this.purchaseButtonScript != null) {
								this.purchaseButtonScript.SetGoldBeanUpgradeCount (GoldVaultModel.instance.CurrentUpgradeCost, GoldVaultModel.instance.CurrentUpgradeDuration);
						}
			
						if (this.instantButtonScript != null) {
								this.instantButtonScript.SetDiamondInstantCount (Currency.CalculateInstantUpgradeCost (GoldVaultModel.instance.CurrentUpgradeCost, GoldVaultModel.instance.CurrentUpgradeDuration).Diamonds);
						}
			
						if (GoldVaultModel.instance.CurrentUpgradeUnlockLevel > GoldVaultModel.instance.LevelToCheckForUnlock) {
								this.SetNotUnlocked ();
						}
			
				} else if (panelBuildingID == BuildingID.MonsterShop) {
						level = MonsterShopModel.instance.Level;
			
						if (level == MonsterShopModel.instance.maxLevel) {
								HideAndDestroyPanel ();
						}
			
						this.buildingXPAmount.Text = MonsterShopModel.instance.CurrentUpgradeXPReward.ToString ();
			
						this.capacity.SetActive (true);
			
						this.capacityAmount1.Text = MonsterShopModel.instance.CurrentBeanCapacity.ToString ();
			
						// Same indexing as the Gold Vault: the entry of beanCapacities at index
						// Level is shown as the post-upgrade value.
						this.capacityAmount2.Text = MonsterShopModel.instance.beanCapacities [MonsterShopModel.instance.Level].ToString ();
			
						if (this.purchaseButtonScript != null) {
								this.purchaseButtonScript.SetGoldBeanUpgradeCount (MonsterShopModel.instance.CurrentUpgradeCost, MonsterShopModel.instance.CurrentUpgradeDuration);
						}

						if (this.instantButtonScript != null) {
								this.instantButtonScript.SetDiamondInstantCount (Currency.CalculateInstantUpgradeCost (MonsterShopModel.instance.CurrentUpgradeCost, MonsterShopModel.instance.CurrentUpgradeDuration).Diamonds);
						}
			
						if (MonsterShopModel.instance.CurrentUpgradeUnlockLevel > MonsterShopModel.instance.LevelToCheckForUnlock) {
								this.SetNotUnlocked ();
						}
				} else if (panelBuildingID == BuildingID.RingShop) {
						level = RingShopModel.instance.Level;
		
						if (level == RingShopModel.instance.maxLevel) {
								HideAndDestroyPanel ();
						}
			
						this.buildingXPAmount.Text = RingShopModel.instance.CurrentUpgradeXPReward.ToString ();
			
						this.capacity.SetActive (false);
			
						if (this.purchaseButtonScript != null) {
								this.purchaseButtonScript.SetGoldBeanUpgradeCount (RingShopModel.instance.CurrentUpgradeCost, RingShopModel.instance.CurrentUpgradeDuration);
						}
			
						if (this.instantButtonScript != null) {
								this.instantButtonScript.SetDiamondInstantCount (Currency.CalculateInstantUpgradeCost (RingShopModel.instance.CurrentUpgradeCost, RingShopModel.instance.CurrentUpgradeDuration).Diamonds);
						}
			
						if (RingShopModel.instance.CurrentUpgradeUnlockLevel > RingShopModel.instance.LevelToCheckForUnlock) {
								this.SetNotUnlocked ();
						}
				}else if (panelBuildingID == BuildingID.WeaponShop) {
						level = WeaponShopModel.instance.Level;

						if (level == WeaponShopModel.instance.maxLevel) {
								HideAndDestroyPanel ();
						}
		
						this.buildingXPAmount.Text = WeaponShopModel.instance.CurrentUpgradeXPReward.ToString ();

						this.capacity.SetActive (false);
		
						if (this.purchaseButtonScript != null) {
								this.purchaseButtonScript.SetGoldBeanUpgradeCount (WeaponShopModel.instance.CurrentUpgradeCost, WeaponShopModel.instance.CurrentUpgradeDuration);
						}
			
						if (this.instantButtonScript != null) {
								this.instantButtonScript.SetDiamondInstantCount (Currency.CalculateInstantUpgradeCost (WeaponShopModel.instance.CurrentUpgradeCost, WeaponShopModel.instance.CurrentUpgradeDuration).Diamonds);
						}
			
						if (WeaponShopModel.instance.CurrentUpgradeUnlockLevel > WeaponShopModel.instance.LevelToCheckForUnlock) {
							this.SetNotUnlocked ();
						}
				}
		
		
		
		
				// Places the arrow just past the end of the current value, then the new value just
				// past the arrow. For example, amount1 at x 1.0 with TotalWidth 0.8 and arrowWidth
				// 0.6 puts the arrow at 2.4 and amount2 at 3.0. Only the y and z of each original
				// position are kept.
				if (panelBuildingID == BuildingID.GoldVault || panelBuildingID == BuildingID.MonsterShop) {
						float amount1Width = this.capacityAmount1.TotalWidth;
			
						Vector3 capacityArrowV3 = this.capacityArrow.transform.localPosition;
						capacityArrowV3.x = this.capacityAmount1.gameObject.transform.localPosition.x + amount1Width + this.arrowWidth;
						this.capacityArrow.transform.localPosition = capacityArrowV3;
			
						capacityArrowV3 = this.capacityAmount2.gameObject.transform.localPosition;
						capacityArrowV3.x = this.capacityArrow.transform.localPosition.x + this.arrowWidth;
						this.capacityAmount2.gameObject.transform.localPosition = capacityArrowV3;
				}

				// The level row always shows the current level and the one after it. For example,
				// level 3 shows "3" then "4", spaced the same way as the capacity row.
				this.levelAmount1.Text = level.ToString ();
		
				this.levelAmount2.Text = (level + 1).ToString ();
		
				float width = this.levelAmount1.TotalWidth;

				Vector3 levelArrowV3 = this.levelArrow.transform.localPosition;
				levelArrowV3.x = this.levelAmount1.gameObject.transform.localPosition.x + width + this.arrowWidth;
				this.levelArrow.transform.localPosition = levelArrowV3;
		
				levelArrowV3 = this.levelAmount2.gameObject.transform.localPosition;
				levelArrowV3.x = this.levelArrow.transform.localPosition.x + this.arrowWidth;
				this.levelAmount2.gameObject.transform.localPosition = levelArrowV3;

				if (this.buildingIcon != null) {
						// The sprite is looked up by building name plus "Building1", for example
						// "GoldVaultBuilding1".
						int spriteID = this.buildingIcon.GetSpriteIdByName (panelBuildingID.ToString () + "Building1");
			
						this.buildingIcon.spriteId = spriteID;
				}
		
				this.SetUpgradeImages ();
		
				this.UpdateLanguage ();
		}
	
		/// <summary>
		/// Only the Monster Shop and the Weapon Shop list what the next level unlocks. For every
		/// other building the whole unlock group is hidden.
		/// </summary>
		private void SetUpgradeImages ()
		{
				if (panelBuildingID == BuildingID.MonsterShop) {
						this.SetMonsterUpgradeImages ();
				} else if (panelBuildingID == BuildingID.WeaponShop) {
					this.SetWeaponUpgradeImage();
				} else {
						this.unlockGameObject.SetActive (false);
				}
		}

		/// <summary>
		/// Shows at most one weapon: the first in allWeaponIDs whose BaseUnlockLevel equals the
		/// next building level. Boxes 2 and 3 are always hidden. Box 1 is hidden only when no
		/// weapon matches, so on a match its state is left as it was.
		/// </summary>
		private void SetWeaponUpgradeImage()
		{
				this.unlockBox2.SetActive(false);
				this.unlockBox3.SetActive(false);
			
				var weaponIDEnumArray = WeaponShopModel.instance.allWeaponIDs;
				
				foreach (WeaponID id in weaponIDEnumArray) {
					
					var weaponInfo = WeaponShopModel.instance.GetWeaponInfo(id);
					
					if (weaponInfo != null && weaponInfo.BaseUnlockLevel == (WeaponShopModel.instance.Level + 1)) {
						// The icon sprite name is built as "Weapon" + id + "Icon".
						int spriteID = this.unlockIcon1.GetSpriteIdByName ("Weapon" + id.ToString () + "Icon");
						
						this.unlockIcon1.spriteId = spriteID;
						return;
					}
				}
				
				this.unlockBox1.SetActive(false);
		}

		/// <summary>
		/// Shows up to three of the monsters that become hatchable at the next level, one per box,
		/// and hides the unused boxes. For example, two monsters fill boxes 1 and 2 and hide box 3.
		/// Any monsters past the third are not shown. Each icon's sprite name is the monster ID
		/// followed by "0".
		/// </summary>
		private void SetMonsterUpgradeImages ()
		{
			List<MonsterID> hatchableMonsterList = MonsterShopModel.instance.GetHatchableMonsterListAtLevel(MonsterShopModel.instance.Level + 1);
		
			if(hatchableMonsterList.Count >= 1) {
				this.unlockBox1.SetActive(true);
				
				if (this.unlockIcon1 != null) {
						int spriteID = this.unlockIcon1.GetSpriteIdByName (hatchableMonsterList[0].ToString() + "0");

						this.unlockIcon1.spriteId = spriteID;
				}
				
				if(hatchableMonsterList.Count == 1) {
					this.unlockBox2.SetActive(false);
					this.unlockBox3.SetActive(false);
				}
			} else {
				// An empty list hides all three boxes; the later count checks then all fail, so
				// none is shown again.
				this.unlockBox1.SetActive(false);
				this.unlockBox2.SetActive(false);
				this.unlockBox3.SetActive(false);
			}
				
			if(hatchableMonsterList.Count >= 2) {
				this.unlockBox2.SetActive(true);
				
				if (this.unlockIcon2 != null) {
					int spriteID = this.unlockIcon2.GetSpriteIdByName (hatchableMonsterList[1].ToString() + "0");
					this.unlockIcon2.spriteId = spriteID;
				}
				
				if(hatchableMonsterList.Count == 2) {
					this.unlockBox3.SetActive(false);
				}
			}
				
			if(hatchableMonsterList.Count >= 3) {
				this.unlockBox3.SetActive(true);
				
				if (this.unlockIcon3 != null) {
					int spriteID = this.unlockIcon3.GetSpriteIdByName (hatchableMonsterList[2].ToString() + "0");
					this.unlockIcon3.spriteId = spriteID;
				}
			}
		}
	
		/// <summary>
		/// Clones the prefab and moves it to the anchor's world position before parenting it. The
		/// clone therefore keeps that position under the anchor. The PurchaseButtonScript is
		/// searched for on the clone and its children, so the result is null if the prefab has
		/// none.
		/// </summary>
		private PurchaseButtonScript AddButton (GameObject button, Transform buttonTransform)
		{
				GameObject buttonGO = (GameObject)GameObject.Instantiate (button);
				if (buttonGO != null) {
						buttonGO.transform.position = buttonTransform.position;
						buttonGO.transform.parent = buttonTransform;
			
						PurchaseButtonScript script = buttonGO.GetComponentInChildren<PurchaseButtonScript> ();
			
						return script;
				}
		
				return null;
		}
	
		/// <summary>
		/// The panel is hidden and destroyed before the model starts the timed upgrade. Its ID
		/// matches none of the five buildings, so nothing is upgraded.
		/// </summary>
		private void UpgradeButtonHandler (tk2dButton sender)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
				HideAndDestroyPanel ();
		
				if (panelBuildingID == BuildingID.Academy) {
						AcademyModel.instance.UpgradeBuilding ();
				} else if (panelBuildingID == BuildingID.GoldVault) {
						GoldVaultModel.instance.UpgradeBuilding ();
				} else if (panelBuildingID == BuildingID.MonsterShop) {
						MonsterShopModel.instance.UpgradeBuilding ();
				} else if (panelBuildingID == BuildingID.RingShop) {
						RingShopModel.instance.UpgradeBuilding ();
				} else if (panelBuildingID == BuildingID.WeaponShop) {
						WeaponShopModel.instance.UpgradeBuilding ();
				}
		}
	
		/// <summary>
		/// Same order as UpgradeButtonHandler, but the model's InstantUpgrade is called instead.
		/// </summary>
		private void InstantButtonHandler (tk2dButton sender)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
				HideAndDestroyPanel ();
		
				if (panelBuildingID == BuildingID.Academy) {
						AcademyModel.instance.InstantUpgrade ();
				} else if (panelBuildingID == BuildingID.GoldVault) {
						GoldVaultModel.instance.InstantUpgrade ();
				} else if (panelBuildingID == BuildingID.MonsterShop) {
						MonsterShopModel.instance.InstantUpgrade ();
				} else if (panelBuildingID == BuildingID.RingShop) {
						RingShopModel.instance.InstantUpgrade ();
				} else if (panelBuildingID == BuildingID.WeaponShop) {
						WeaponShopModel.instance.InstantUpgrade ();
				}
		}
	
		/// <summary>
		/// Called at the end of InitalizePanel and inherited from AlertPanelScript. It sets fonts
		/// first, then text. The requirement labels are red or grey according to notUnlocked.
		/// </summary>
		protected override void UpdateLanguage ()
		{
				LocalizationModel localizationModel = LocalizationModel.instance;
		
				localizationModel.SetFont (title, LocalizationModel.GHFont.BayformanceShadow);
				localizationModel.SetFontBuildingUpgradeUnlockLabel (this.unlockText, LocalizationModel.GHFont.ConsolasGrey);
		
				if (notUnlocked) {
						localizationModel.SetFontBuildingUpgradeLabel (requirementText, LocalizationModel.GHFont.ConsolasRed);
				} else {
						localizationModel.SetFontBuildingUpgradeLabel (requirementText, LocalizationModel.GHFont.ConsolasGrey);
				}
		
				localizationModel.SetFontBuildingUpgradeLabel (this.capacityTitle, LocalizationModel.GHFont.ConsolasGrey);
		
				localizationModel.SetFontBuildingUpgradeLabel (this.buildingXPTitle, LocalizationModel.GHFont.ConsolasGrey);
		
				localizationModel.SetFontBuildingUpgradeLabel (this.levelTitle, LocalizationModel.GHFont.ConsolasGrey);
		
				localizationModel.SetFont (ringUnlockText, LocalizationModel.GHFont.ConsolasGrey);
		
				if (notUnlocked) {
						localizationModel.SetFont (this.requirementLevelText, LocalizationModel.GHFont.BayformanceRed);
				} else {
						localizationModel.SetFont (this.requirementLevelText, LocalizationModel.GHFont.BayformanceGrey);
				}
		
		
				this.title.Text = localizationModel.GetLocalizedString ("BUILDING_TITLE_" + panelBuildingID.ToString ());
				
				this.buildingXPTitle.Text = localizationModel.GetLocalizedString ("XP") + ":";
		
				// The "UNLOCK" caption and the capacity title are shown only for the two buildings
				// with a capacity row; the other buildings get empty text. The Ring Shop alone
				// gets the new-slot caption.
				if (panelBuildingID == BuildingID.GoldVault || panelBuildingID == BuildingID.MonsterShop) {
						this.unlockText.Text = localizationModel.GetLocalizedString ("UNLOCK");
				} else {
						this.unlockText.Text = string.Empty;
				}
		
				if (panelBuildingID == BuildingID.RingShop) {
						this.ringUnlockText.Text = localizationModel.GetLocalizedString ("UNLOCK_NEW_SLOT");
				} else {
						this.ringUnlockText.Text = string.Empty;
				}
		
				if (panelBuildingID == BuildingID.GoldVault || panelBuildingID == BuildingID.MonsterShop) {
						this.capacityTitle.Text = localizationModel.GetLocalizedString ("CAPACITY") + ":";
				} else {
						this.capacityTitle.Text = string.Empty;
				}
		
				string requirementBuildingAndLevel = localizationModel.GetLocalizedString ("REQUIREMENT_BUILDING_AND_LEVEL");

				string requirementLevel = string.Empty;

				// The Academy requirement is a player level, the key's text followed directly by
				// the number. The other buildings require an Academy level, written as the
				// Academy's item name, " Lv." and the number.
				if (panelBuildingID == BuildingID.Academy) {
						requirementLevel = localizationModel.GetLocalizedString ("PLAYER_LEVEL") + AcademyModel.instance.CurrentUpgradeUnlockLevel.ToString();

						// The Academy, Ring Shop and Weapon Shop hide the capacity row. Their
						// requirement label is moved to the world y of the capacity row, and the
						// level text to the y of capacityAmount1, both aligned to
						// requirementText's x.
						this.requirementText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacity.transform.position.y, this.requirementText.transform.position.z);
			
						this.requirementLevelText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacityAmount1.transform.position.y, this.requirementText.transform.position.z);

				} else if (panelBuildingID == BuildingID.GoldVault) {
						requirementLevel = localizationModel.GetItemName(BuildingID.Academy) + " Lv." + GoldVaultModel.instance.CurrentUpgradeUnlockLevel.ToString();

				} else if (panelBuildingID == BuildingID.MonsterShop) {
						requirementLevel = localizationModel.GetItemName(BuildingID.Academy) + " Lv." + MonsterShopModel.instance.CurrentUpgradeUnlockLevel.ToString();
			
				} else if (panelBuildingID == BuildingID.RingShop) {
						requirementLevel = localizationModel.GetItemName(BuildingID.Academy) + " Lv." + RingShopModel.instance.CurrentUpgradeUnlockLevel.ToString();

						this.requirementText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacity.transform.position.y, this.requirementText.transform.position.z);
			
						this.requirementLevelText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacityAmount1.transform.position.y, this.requirementText.transform.position.z);
				} else if (panelBuildingID == BuildingID.WeaponShop) {
						requirementLevel = localizationModel.GetItemName(BuildingID.Academy) + " Lv." + WeaponShopModel.instance.CurrentUpgradeUnlockLevel.ToString();
					
					this.requirementText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacity.transform.position.y, this.requirementText.transform.position.z);
					
					this.requirementLevelText.transform.position = new Vector3(this.requirementText.transform.position.x, this.capacityAmount1.transform.position.y, this.requirementText.transform.position.z);
				}
		
				// The requirement label ends with a colon. The building-and-level string goes in
				// the separate pulsating text.
				this.requirementText.Text = requirementBuildingAndLevel + ":";
		
				this.requirementLevelText.Text = requirementLevel;
		
				this.levelTitle.Text = localizationModel.GetLocalizedString ("LEVEL") + ":";
		}
	
		/// <summary>
		/// InitalizePanel calls this before UpdateLanguage runs, so the red fonts chosen from the
		/// flag take effect.
		/// </summary>
		private void SetNotUnlocked ()
		{
				this.notUnlocked = true;
		
				this.purchaseButtonScript.GreyOut ();
		
				this.instantButtonScript.GreyOut ();
		
				PulsateScript pulsateScript = this.requirementLevelText.GetComponent<PulsateScript> ();
				if (pulsateScript != null) {
						// Stops before starting, so the pulse begins afresh even if one was
						// already running.
						pulsateScript.StopPulsate ();
						pulsateScript.StartPulsate ();
				}
		}
}
