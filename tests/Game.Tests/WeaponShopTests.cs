/*
 * Tests that drive the weapon shop through its HUD in a TestGame: each starts a new player,
 * presses building and panel buttons by hierarchy path, then checks the shop model, the player's
 * currency and the texts on screen. Choose taps a weapon slot before pressing one of the buttons
 * that then appear, so the two presses must come in that order. Confirm answers the newest alert
 * of a given title and lets the game run for half a second. Each test makes its own TestGame in a
 * using block, and the static properties read the singletons again on every access.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Weapon shop: buy, upgrade, equip, weapon info.</summary>
	public class WeaponShopTests
	{
		/// <summary>
		/// Path prefix for buttons under the shop panel; the weapon slots and their buttons are
		/// found by appending names to it.
		/// </summary>
		const string Panel = "HUD/WeaponShopPanel/";
		/// <summary>
		/// The upgrade panel is looked up by its instantiated name, so the path only resolves while
		/// a copy is open.
		/// </summary>
		const string UpgradePanel = "HUD/WeaponUpgradePanel(Clone)/";

		static WeaponShopModel Shop { get { return WeaponShopModel.instance; } }
		static WeaponInfo Spear { get { return Shop.GetWeaponInfo(WeaponID.Spear); } }
		static Currency Purse { get { return PlayerModel.instance.playerCurrency; } }

		static void OpenShop(TestGame game)
		{
			game.PressBuildingButton("WeaponShopBuilding", "enterButton");
		}

		/// <summary>Taps the weapon in a slot of the shop (slots are named by category and place).</summary>
		static void TapWeapon(TestGame game, string slot) { game.Press(Panel + "weaponButtonGOs/" + slot + "/WeaponShopButton(Clone)"); }

		/// <summary>Taps the weapon in a slot, then one of the buttons that grow out of it.</summary>
		static void Choose(TestGame game, string slot, string button)
		{
			TapWeapon(game, slot);
			game.Press(Panel + "weaponButtons/" + button);
		}

		/// <summary>
		/// Only active objects count, so a text on a hidden panel is not reported as shown.
		/// </summary>
		static bool Shown(string text) { return Object.FindObjectsOfType<SpriteText>().Any(t => t.gameObject.activeInHierarchy && t.Text == text); }

		/// <summary>
		/// GameObject.Find returns null when no open panel has that name, and the GetComponent call
		/// then throws, which fails the test.
		/// </summary>
		static T Opened<T>(string panel) where T : Component { return GameObject.Find("HUD/" + panel + "(Clone)").GetComponent<T>(); }

		/// <summary>
		/// Tests compare this count before and after an action, because a new player already has
		/// some offers of the same title.
		/// </summary>
		static int Offers(string title) { return PanelModel.allPanels.OfType<AlertPanelScript>().Count(p => p.title.Text == title); }

		/// <summary>Yes on the newest offer of that title (a new player also has offers left from the start).</summary>
		static void Confirm(TestGame game, string title)
		{
			// Last throws when no alert has the title; the message is used only when the yes
			// button reports that its press failed.
			Assert.True(PanelModel.allPanels.OfType<AlertPanelScript>().Last(p => p.title.Text == title).yesButton.Press(), "no " + title);
			game.Run(0.5f);
		}

		/// <summary>The shop's own upgrade, as its upgrade panel starts it, sped up with the building's button.</summary>
		static void UpgradeShop(TestGame game)
		{
			// The upgrade is started on the model directly. The building's upgrade button is
			// pressed only once Busy is set, so it brings up the Speed Up offer.
			Shop.UpgradeBuilding();
			Assert.True(game.RunUntil(() => Shop.Busy), "the shop upgrade did not start");
			game.PressBuildingButton("WeaponShopBuilding", "upgradeButton");
			Confirm(game, "Speed Up");
			// After this the shop is Lv.2 and idle, which later checks on weapon unlocks rely on.
			Assert.True(game.RunUntil(() => Shop.Level == 2 && !Shop.Busy), "the shop upgrade did not finish");
		}

		/// <summary>The Spear, the weapon a new player can buy: its upgrade panel, then its buy button.</summary>
		static void BuySpear(TestGame game)
		{
			OpenShop(game);
			Choose(game, "WeakProjectile1", "upgradeButton");
			game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
			// Buying is confirmed by the spear becoming the selected weak projectile.
			Assert.True(game.RunUntil(() => Shop.GetSelectedWeapon(WeaponType.WeakProjectile) == WeaponID.Spear), "the spear was not bought and equipped");
		}

		[Fact]
		public void TheShopShowsEachCategoryAndEachWeaponsStats()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				OpenShop(game);
				Assert.Equal("Weapon Shop Lv.1", WeaponShopPanel.instance.panelLabel.Text);
				foreach (string title in new[] { "Weak Projectile", "Strong Projectile", "Melee Boost", "Trap", "Special" }) Assert.True(Shown(title), title);
				// Each category's slots hold that category's weapons.
				foreach (Transform slot in WeaponShopPanel.instance.weaponButtonTransforms) {
					WeaponShopButton button = slot.GetComponentInChildren<WeaponShopButton>();
					// A slot named "WeakProjectile1" must hold a weapon whose type name is
					// "WeakProjectile".
					Assert.StartsWith(Shop.GetWeaponType(button.buttonWeaponID).ToString(), slot.name);
				}

				Choose(game, "WeakProjectile1", "infoButton");
				WeaponInfoPanelScript info = Opened<WeaponInfoPanelScript>("WeaponInfoPanel");
				Assert.Equal("Spear", info.title.Text);
				Assert.Equal("32", info.weaponDamageAmount.Text);
				// The spear is already unlocked at Lv.1, so it shows no unlock text.
				Assert.Equal("", info.unlockDescription.Text);
				// Closes the info panel so the next tap reaches the shop.
				game.Press("HUD/WeaponInfoPanel(Clone)/yesButton");

				// Another category: the Homing Missile is locked at this shop level, so a tap shows its info at once.
				TapWeapon(game, "StrongProjectile1");
				info = Opened<WeaponInfoPanelScript>("WeaponInfoPanel");
				Assert.Equal("Homing Missile", info.title.Text);
				Assert.Equal("42", info.weaponDamageAmount.Text);
				Assert.Equal("Unlocks at Weapon Shop Lv.2", info.unlockDescription.Text);
			}
		}

		[Fact]
		public void BuyingAWeaponChargesItsPriceAndEquipsItInItsSlot()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				OpenShop(game);
				Choose(game, "WeakProjectile1", "upgradeButton");
				PurchaseButtonScript buy = GameObject.Find(UpgradePanel + "upgradeButton/UpgradeButton(Clone)").GetComponent<PurchaseButtonScript>();
				// Price shown before buying, 100 gold and 20 beans. It is checked against the
				// purse below: 1000 − 100 = 900 and 1000 − 20 = 980.
				Assert.Equal("100", buy.goldText.Text);
				Assert.Equal("20", buy.beanText.Text);
				game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.GetSelectedWeapon(WeaponType.WeakProjectile) == WeaponID.Spear), "the spear was not equipped");

				Assert.Equal(1, Spear.Level);
				Assert.Equal(900, Purse.Gold);
				Assert.Equal(980, Purse.Beans);
				// The selection box on the spear's shop button marks it as equipped.
				Assert.True(WeaponShopPanel.instance.weaponShopButtonDictionary[WeaponID.Spear].selectionBox.activeSelf);
			}
		}

		[Fact]
		public void AnUpgradeRunsItsTimerThenGivesTheNextLevelsStats()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				BuySpear(game);
				Choose(game, "WeakProjectile1", "upgradeButton");
				WeaponUpgradePanelScript offer = Opened<WeaponUpgradePanelScript>("WeaponUpgradePanel");
				// Current and next level, and the damage at each: 32 at level 1 and 39 at level 2.
				Assert.Equal(new[] { "1", "2", "32", "39" }, new[] { offer.levelAmount1.Text, offer.levelAmount2.Text, offer.weaponDamageAmount1.Text, offer.weaponDamageAmount2.Text });
				game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.upgradingWeapon == WeaponID.Spear), "the upgrade did not start");
				// The upgrade costs 200 gold and 40 beans: 900 − 200 = 700 and 980 − 40 = 940.
				Assert.Equal(700, Purse.Gold);
				Assert.Equal(940, Purse.Beans);
				Assert.True(WeaponShopPanel.instance.weaponTimer.activeSelf);

				// Ten seconds in, the level has not changed yet. The next wait allows up to five
				// more seconds for the upgrade to finish.
				game.Run(10f);
				Assert.Equal(1, Spear.Level);
				Assert.True(game.RunUntil(() => Spear.Level == 2, 5f), "the upgrade did not finish after its 12 seconds");
				Choose(game, "WeakProjectile1", "infoButton");
				WeaponInfoPanelScript info = Opened<WeaponInfoPanelScript>("WeaponInfoPanel");
				Assert.Equal("39", info.weaponDamageAmount.Text);
				Assert.Equal("2", info.weaponLevel.Text);
			}
		}

		/// <summary>A start with the same save, which takes the server's record.</summary>
		static void StartAgain(TestGame game)
		{
			// Starts the same save again, then waits for PlayerModel to be synced, so the checks
			// after it read the record the server kept.
			game.Start();
			Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced), "no second start");
		}

		[Fact]
		public void ThePurchaseAndTheRunningUpgradeAreKeptOnTheServerToo()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				BuySpear(game);
				Choose(game, "WeakProjectile1", "upgradeButton");
				game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.upgradingWeapon == WeaponID.Spear), "the upgrade did not start");
				StartAgain(game);
				Assert.Equal(700, Purse.Gold);
				Assert.Equal(940, Purse.Beans);
				// The XP after the purchase and the upgrade's start. It rises by 10 to 15 when the
				// upgrade completes and is still 15 after another start.
				Assert.Equal(5, PlayerModel.instance.currentXP);
				// The upgrade still runs, and completes on its timer.
				Assert.True(game.RunUntil(() => Shop.upgradingWeapon == WeaponID.Spear && Shop.Busy, 5f), "the upgrade does not run after the second start");
				Assert.True(game.RunUntil(() => Spear.Level == 2, 15f), "the upgrade did not complete");
				Assert.Equal(15, PlayerModel.instance.currentXP);
				StartAgain(game);
				Assert.Equal(2, Spear.Level);
				Assert.Equal(15, PlayerModel.instance.currentXP);
			}
		}

		[Fact]
		public void AnUpgradeIsSpedUpOrMadeAtOnceForDiamonds()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				BuySpear(game);
				Choose(game, "WeakProjectile1", "upgradeButton");
				game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.Busy), "the upgrade did not start");

				// While it runs, the weapon's upgrade button speeds it up.
				Choose(game, "WeakProjectile1", "upgradeButton");
				Confirm(game, "Speed Up");
				Assert.True(game.RunUntil(() => Spear.Level == 2), "the speed-up did not finish the upgrade");
				Assert.False(Shop.Busy);
				int diamonds = Purse.Diamonds;
				// The check expects fewer than 100 diamonds after the speed-up. That value is kept
				// to show that the instant upgrade spends more.
				Assert.True(diamonds < 100);

				// The upgrade panel's instant button: the next level at once, for diamonds.
				Choose(game, "WeakProjectile1", "upgradeButton");
				game.Press(UpgradePanel + "instantButton/InstantButton(Clone)");
				Confirm(game, "Instant Upgrade");
				Assert.True(game.RunUntil(() => Spear.Level == 3), "the instant upgrade did not happen");
				Assert.True(Purse.Diamonds < diamonds);
				// Gold stays at 700, so the instant upgrade is paid in diamonds alone.
				Assert.Equal(700, Purse.Gold);

				// Level 4 needs the shop at Lv.2.
				Assert.False(Shop.UpgradeWeapon(WeaponID.Spear));
				Assert.True(Shown("Requires building Lv.2"));
			}
		}

		[Fact]
		public void APurchaseWithoutTheGoldOrAboveTheShopLevelIsRefused()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// The shop's own upgrade takes all the new player's gold.
				UpgradeShop(game);
				// The shop upgrade leaves 0 gold, so the spear's 100-gold price cannot be paid.
				Assert.Equal(0, Purse.Gold);
				int offers = Offers("Not Enough Resources");
				OpenShop(game);
				Choose(game, "WeakProjectile1", "upgradeButton");
				game.Press(UpgradePanel + "upgradeButton/UpgradeButton(Clone)");
				Assert.Equal(offers + 1, Offers("Not Enough Resources"));
				// Only the Not Enough Resources offer appeared; the spear was not bought.
				Assert.Equal(0, Spear.Level);

				Assert.False(Shop.UpgradeWeapon(WeaponID.BombBomb));
				// The shop is now Lv.2 and BombBomb needs Lv.3.
				Assert.True(Shown("Requires building Lv.3"));
				// Runs on for a second so that a late purchase would still show in the level
				// check.
				game.Run(1f);
				Assert.Equal(0, Shop.GetWeaponInfo(WeaponID.BombBomb).Level);
			}
		}

		[Fact]
		public void TheShopBuildingIsUpgraded()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton("WeaponShopBuilding", "upgradeButton");
				// The building's upgrade button opens the building upgrade panel; UpgradeShop then
				// starts the upgrade on the model.
				Assert.NotNull(GameObject.Find("HUD/BuildingUpgradePanel(Clone)"));
				UpgradeShop(game);
				Assert.Equal(0, Purse.Gold);
				// The shop upgrade cost 200 of the new player's 1000 beans.
				Assert.Equal(800, Purse.Beans);
				Assert.Equal("Weapon Shop Lv.2", WeaponShopBuilding.instance.buildingTitleText.Text);
			}
		}

		[Fact]
		public void TheWeaponDataIsReadFromItsColumns()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// WeaponShopInfo: BombBomb's damage factor, star bonuses, first cost, duration, unlock level and XP.
				WeaponInfo bomb = Shop.GetWeaponInfo(WeaponID.BombBomb);
				Assert.Equal(WeaponType.WeakProjectile, bomb.weaponType);
				Assert.Equal(34, bomb.GetDisplayDamageAtLevel(1));
				// Star bonuses at levels 1, 5, 6 and 20 are 1, 1, 2 and 4, so the bonus steps up
				// between levels 5 and 6.
				Assert.Equal(new float[] { 1, 1, 2, 4 }, new[] { 1, 5, 6, 20 }.Select(bomb.GetWeaponStarBonusesAtLevel));
				Assert.Equal(200, bomb.CurrentUpgradeCost.Gold);
				Assert.Equal(40, bomb.CurrentUpgradeCost.Beans);
				// Duration 0 and XP 5 are the values read for BombBomb's first purchase.
				Assert.Equal(0f, bomb.CurrentUpgradeDuration);
				Assert.Equal(3, bomb.CurrentUpgradeUnlockLevel);
				Assert.Equal(5, bomb.CurrentUpgradeXPReward);
				// WeaponInfo, keyed by the number of the WeaponID: the Spear makes two from level 11.
				Assert.Equal(new float[] { 1, 2 }, new[] { 10, 11 }.Select(Spear.GetWeaponsCreatedByLevel));
				// BombBomb still creates one at level 11, so the step at 11 belongs to the spear
				// alone.
				Assert.Equal(1f, Shop.GetWeaponInfo(WeaponID.BombBomb).GetWeaponsCreatedByLevel(11));
			}
		}
	}
}
