/*
 * Checks the town after a new player's start. It covers the buildings, the walking characters, the
 * HUD bars and their detail bubbles, and the achievements panel. It also covers collecting the
 * vault's gold, the vault's upgrade paths (timed, sped up, instant, and refused for lack of gold),
 * energy packs, star chests, and the diamond price formulas. Tap presses a button through a
 * component already in hand, with no name lookup. Shown waits up to five seconds for a component
 * to exist. Purse reads the player's currency fresh on each use, and many checks compare against
 * the new player's starting 1000 gold, 1000 wood and 100 diamonds.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The town: buildings, HUD bars, collecting, upgrading, energy packs and star chests.</summary>
	public class TownTests
	{
		/// <summary>
		/// This is the path prefix of the gold vault building; it is joined with "button" to tap
		/// the vault itself.
		/// </summary>
		const string Vault = "Town/GoldVaultBuilding/";

		/// <summary>Taps the button on a part of the screen (a panel's button anchor or the button itself).</summary>
		static void Tap(TestGame game, Component part)
		{
			// GetComponentInChildren also looks at the part's own object, so a button anchor and
			// the button itself both work.
			Assert.True(part.GetComponentInChildren<tk2dButton>().Press());
			game.Run(0.5f);
		}

		static T Shown<T>(TestGame game) where T : Component
		{
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 5f), "no " + typeof(T).Name);
			// This is the first instance found; the tests that use it expect only one to be
			// showing.
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>The vault's upgrade panel, opened from the vault's upgrade button.</summary>
		static BuildingUpgradePanelScript OpenUpgradePanel(TestGame game)
		{
			game.PressBuildingButton("GoldVaultBuilding", "upgradeButton");
			return Shown<BuildingUpgradePanelScript>(game);
		}

		static Currency Purse { get { return PlayerModel.instance.playerCurrency; } }

		[Fact]
		public void TheTownShowsItsBuildingsWalkingCharactersAndTheBars()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.Equal("Gold Vault Lv.1", GoldVaultBuilding.instance.buildingTitleText.Text);
				// The town has seven TownBuilding objects.
				Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<TownBuilding>().Length);
				Transform walkers = GameObject.Find("Town/WalkingCharacters").transform;
				Assert.True(game.RunUntil(() => walkers.childCount > 0, 5f));
				float x = walkers.GetChild(0).localPosition.x;
				// The x position is recorded first, and any later change counts as walking; up to
				// 10 seconds are allowed.
				Assert.True(game.RunUntil(() => walkers.GetChild(0).localPosition.x != x, 10f), "the character does not walk");
				StatsBar bars = StatsBar.instance;
				Assert.Equal("1000", bars.playerGoldBar.barText.Text);
				Assert.Equal("1000", bars.playerBeansBar.barText.Text);
				// The energy bar starts at 5, while the energy bubble below shows a capacity of
				// 10.
				Assert.Equal("5", bars.playerEnergyBar.barText.Text);
				Assert.Equal(PlayerModel.instance.currentXP.ToString(), bars.playerEXPBar.barText.Text);
			}
		}

		[Fact]
		public void TheAchievementsPanelShowsABarForEachGoalAndCloses()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.PressBuildingButton("AchievementBuilding", "enterButton");
				AchievementBar[] bars = Shown<AchievementBar>(game).transform.parent.GetComponentsInChildren<AchievementBar>();
				// Weapons, monsters (the first one), rings, academy levels, building levels.
				Assert.Equal(new[] { "0/5", "1/3", "0/3", "0/10", "0/10" }, Array.ConvertAll(bars, bar => bar.barText.Text));
				// HostConsole.Look returns a text view of the screen; the panel's label shows
				// there only while the panel is open.
				Assert.Contains("panelLabel: \"Achievements\"", HostConsole.Look());
				game.Press("HUD/AchievementsPanel(Clone)/closeButton");
				Assert.DoesNotContain("panelLabel: \"Achievements\"", HostConsole.Look());
			}
		}

		[Fact]
		public void PressingABarShowsItsDetailBubble()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.Press("goldButton");
				GoldDetailBubbleScript gold = Shown<GoldDetailBubbleScript>(game);
				// The gold bubble shows the vault's capacity next to the player's 1000 starting
				// gold.
				Assert.Equal("5000", gold.capacity.Text);
				Assert.Equal("1000", gold.total.Text);
				game.Press("beansButton");
				Assert.Equal("Wood", Shown<WoodDetailBubbleScript>(game).titalLabel.Text);
				game.Press("energyButton");
				Assert.Equal("10", Shown<EnergyDetailBubbleScript>(game).capacity.Text);
				game.Press("xpButton");
				Assert.Equal("0/100", Shown<XPDetailBubbleScript>(game).xp.Text);
			}
		}

		[Fact]
		public void CollectingTheVaultsGoldMovesItIntoThePlayersGold()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// The vault's gold as a session kept it on the server when the app was put away; the player comes back.
				bool stored = false;
				// This stores 600 gold in the vault on the server. The game is then restarted so
				// the vault loads it, and the wait does not end until the vault holds exactly 600.
				ServerController.instance.UpdateGold(600, false, (r, s) => stored = true);
				Assert.True(game.RunUntil(() => stored));
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced && GoldVaultModel.instance != null && GoldVaultModel.instance.vaultGold == 600));
				game.Run(1f);
				game.Press(Vault + "button");
				// Tapping the vault moves its gold into the purse: 1000 + 600 = 1600. The vault is
				// left at 0, and the gold bar follows a few frames later.
				Assert.True(game.RunUntil(() => Purse.Gold == 1600));
				Assert.Equal(0, GoldVaultModel.instance.vaultGold);
				Assert.True(game.RunUntil(() => StatsBar.instance.playerGoldBar.barText.Text == "1600"));
			}
		}

		[Fact]
		public void UpgradingTheVaultChargesTheCostRunsTheTimerAndRaisesTheLevel()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				BuildingUpgradePanelScript panel = OpenUpgradePanel(game);
				Assert.Equal("1000", panel.upgradeButton.GetComponentInChildren<PurchaseButtonScript>().goldText.Text);
				Tap(game, panel.upgradeButton);
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Busy));
				Assert.Equal(0, Purse.Gold);
				// The level 1 to 2 upgrade costs 1000 gold and 200 wood, leaving 0 gold and 1000 -
				// 200 = 800 wood.
				Assert.Equal(800, Purse.Beans);
				UpgradeTimer timer = GoldVaultBuilding.instance.buildingTimer.GetComponent<UpgradeTimer>();
				Assert.True(timer.gameObject.activeSelf);
				Assert.EndsWith("s", timer.timerText.Text);
				// Ten seconds in, the upgrade is still running. The next wait allows up to 15 more
				// seconds for level 2.
				game.Run(10f);
				Assert.Equal(1, GoldVaultModel.instance.Level);
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Level == 2, 15f));
				// The player's level rises with the vault's upgrade, from 1 to 2.
				Assert.Equal(2, PlayerModel.instance.playerLevel);
				Assert.Equal("Gold Vault Lv.2", GoldVaultBuilding.instance.buildingTitleText.Text);
			}
		}

		[Fact]
		public void ASpeedUpChargesDiamondsByTheTimeLeft()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Tap(game, OpenUpgradePanel(game).upgradeButton);
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Busy));
				game.PressBuildingButton("GoldVaultBuilding", "upgradeButton");
				// The price is worked out from the upgrade's end time right after it starts, and
				// comes to 1 diamond; the offer's text must show the same number.
				int cost = Currency.CalculateSpeedUpCost(GoldVaultModel.instance.BusyEndTime).Diamonds;
				Assert.Equal(1, cost);
				AlertPanelScript offer = Shown<AlertPanelScript>(game);
				Assert.Equal("Speed up Gold Vault for 1 diamonds?", offer.description.Text);
				game.Press("yesButton");
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Level == 2, 3f));
				// The diamonds start at 100, so 100 - 1 = 99 remain.
				Assert.Equal(100 - cost, Purse.Diamonds);
			}
		}

		[Fact]
		public void AnInstantUpgradeChargesTheDiamondCost()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				BuildingUpgradePanelScript panel = OpenUpgradePanel(game);
				Assert.Equal("8", panel.instantButton.GetComponentInChildren<PurchaseButtonScript>().diamondText.Text);
				Tap(game, panel.instantButton);
				game.Press("yesButton");
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Level == 2));
				// The instant upgrade costs 8 diamonds (100 - 8 = 92) and takes no gold, and no
				// timer runs.
				Assert.Equal(92, Purse.Diamonds);
				Assert.Equal(1000, Purse.Gold);
				Assert.False(GoldVaultModel.instance.Busy);
			}
		}

		[Fact]
		public void AnUpgradeWithoutTheGoldIsRefusedUntilDiamondsBuyTheGold()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// The first upgrade is bought with diamonds, so the player still has its 1000 gold
				// and 1000 wood for the next one.
				Tap(game, OpenUpgradePanel(game).instantButton);
				game.Press("yesButton");
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Level == 2));
				// Level 2 to 3 costs 2000 gold; the player has 1000.
				Tap(game, OpenUpgradePanel(game).upgradeButton);
				game.Run(2f);
				// After two seconds the refused upgrade has started nothing and taken nothing.
				Assert.False(GoldVaultModel.instance.Busy);
				Assert.Equal(2, GoldVaultModel.instance.Level);
				Assert.Equal(1000, Purse.Gold);
				AlertPanelScript offer = Shown<AlertPanelScript>(game);
				Assert.Equal("Not Enough Resources", offer.title.Text);
				// Its diamonds buy the missing 1000 gold (and its wood), then the upgrade goes ahead.
				int diamonds = Purse.Diamonds;
				Tap(game, offer.yesButton);
				Assert.True(game.RunUntil(() => GoldVaultModel.instance.Busy));
				// The expected price comes from the same formula the game uses. The first Currency
				// is what the player holds (1000 gold, 1000 wood) and the second is the cost (2000
				// gold, 400 wood). After the purchase the whole 2000 gold is spent, leaving 0.
				Assert.Equal(diamonds - Currency.CalculateDiamondCost(new Currency(1000, 1000, 0, 0), new Currency(2000, 400, 0, 0)).Diamonds, Purse.Diamonds);
				Assert.Equal(0, Purse.Gold);
			}
		}

		[Fact]
		public void AnEarnedEnergyPackOpensAndRefillsTheEnergy()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// A race summary: 50 parts on top of 80 make a pack and leave 30.
				EndRaceSummaryPanel.instance.ShowRaceSummaryPanel(1, 0);
				EnergyPackRewardBoxScript box = EndRaceSummaryPanel.instance.energyPackRewardBox;
				box.StartCoroutine(box.DoPartsRewardsAnimation(80, 30, 50));
				game.Press("collectButton");
				// The pack is counted as soon as collect is pressed; the parts left over settle at
				// 30 after the animation's frames.
				Assert.Equal(1, EnergyController.instance.energyPack);
				game.Run(3f);
				Assert.Equal(30, EnergyController.instance.energyPackParts);
				// Spending 5 energy takes the bar from 5 to 0. The pack then refills it to the
				// capacity of 10 and is used up.
				Assert.True(EnergyController.instance.TrySpendEnergy(5));
				game.Press("energyButton");
				game.Press("buyButton");
				game.Press("yesButton");
				Assert.Equal(10, EnergyController.instance.CurrentEnergy);
				Assert.Equal(0, EnergyController.instance.energyPack);
				Assert.True(game.RunUntil(() => StatsBar.instance.playerEnergyBar.barText.Text == "10", 3f));
			}
		}

		[Fact]
		public void AFullStarChestOpens()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				EndRaceSummaryPanel.instance.ShowRaceSummaryPanel(1, 5);
				StarsRewardBoxScript box = EndRaceSummaryPanel.instance.starsRewardBox;
				// This is the number of stars that fills a chest; both runs start two short of it.
				int full = PlayerModel.instance.GetRolloverStarsRequiredForChest();
				bool done = false;
				box.StartCoroutine(Then(box.DoStarRewardsAnimation(full - 2, 3, 5, new List<object> { "red_2" }), () => done = true));
				TreasureChestPanel chest = box.treasureChestPanel;
				Assert.True(game.RunUntil(() => chest.panel.activeSelf, 10f), "the chest did not open");
				// The reward text comes from the "red_2" entry handed to the animation.
				Assert.Equal("Red Gem Lv.2", chest.rewardText.Text);
				Tap(game, chest.closeButton);
				Assert.False(chest.panel.activeSelf);
				Assert.False(chest.rewardText.gameObject.activeInHierarchy);
				// The done flag is set only when the whole animation has finished, so this shows
				// that closing the chest lets the animation end within a second.
				Assert.True(game.RunUntil(() => done, 1f));

				// Stars that fill the chest exactly open it too, and leave none toward the next.
				box.StartCoroutine(box.DoStarRewardsAnimation(full - 2, 0, 2, new List<object> { "red_2" }));
				Assert.True(game.RunUntil(() => chest.panel.activeSelf, 10f), "the exactly filled chest did not open");
				// Exactly filling the chest leaves zero stars toward the next one, shown padded to
				// three digits over the full count.
				Assert.Equal("000/" + full, box.barText.Text);
			}
		}

		static System.Collections.IEnumerator Then(System.Collections.IEnumerator iRoutine, Action iThen)
		{
			// Yielding the inner routine waits for it to finish before iThen is called.
			yield return iRoutine;
			iThen();
		}

		/// <summary>
		/// The diamond prices of ServerVarsModel's rates: a speed-up costs the time left on the straight line between
		/// the rates of a second, a minute, an hour, a day and a week; an instant upgrade costs its gold and wood
		/// (100 for 1 diamond, each tenfold 5 times as many) and its whole duration.
		/// </summary>
		[Fact]
		public void SpeedUpAndInstantUpgradeCostsFollowTheRates()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// The end time is s - 0.5 seconds from now. For example, speedUp(30) prices about
				// 29.5 seconds left.
				Func<double, int> speedUp = s => Currency.CalculateSpeedUpCost(GameModel.instance.GetCurrentTime().AddSeconds(s - 0.5)).Diamonds;
				// An end time already in the past costs nothing.
				Assert.Equal(0, Currency.CalculateSpeedUpCost(GameModel.instance.GetCurrentTime().AddSeconds(-5)).Diamonds);
				Assert.Equal(1, speedUp(30));
				Assert.Equal(8, speedUp(1800));
				Assert.Equal(24, speedUp(7200));
				Assert.Equal(317, speedUp(2 * 86400));
				// For the five points: 30 seconds cost 1, half an hour 8, two hours 24, two days
				// 317, and fourteen days 1600.
				Assert.Equal(1600, speedUp(14 * 86400));
				// Level 1 to 2 of the vault: 1000 gold (5), 200 wood (2) and a quarter minute (1).
				Assert.Equal(8, Currency.CalculateInstantUpgradeCost(GoldVaultModel.instance.CurrentUpgradeCost, GoldVaultModel.instance.CurrentUpgradeDuration).Diamonds);
				// With twice the level-1 vault's gold and wood and a longer duration, the instant
				// price rises to 14.
				Assert.Equal(14, Currency.CalculateInstantUpgradeCost(new Currency(2000, 400, 0, 0), 2f).Diamonds);
				// Holding 950 of 1000 gold leaves 50 missing, which costs 1 diamond.
				Assert.Equal(1, Currency.CalculateDiamondCost(new Currency(950, 0, 0, 0), new Currency(1000, 0, 0, 0)).Diamonds);
			}
		}
	}
}
