/*
 * Drives a TestGame through the academy, where racing stats are trained. Each test starts a new
 * player and may seed stat levels as though the server had reported them. It then presses UI paths
 * or calls the models directly, and runs the game clock until a condition holds. Finally it checks
 * currency, XP, levels and the panel text that HostConsole.Look reports. The expected amounts are
 * fixed by the game's data: a first Top Speed level, for example, costs 200 gold and 50 beans and
 * takes one minute.
 */
using System.Collections.Generic;
using Host;
using Xunit;

namespace Game.Tests
{
	/// <summary>The academy: train the racing stats.</summary>
	public class AcademyTests
	{
		/// <summary>
		/// Path of the upgrade panel that opens under HUD. Its buttons are addressed by appending
		/// to it, so the trailing slash is part of the constant.
		/// </summary>
		const string UpgradePanel = "HUD/AcademyUpgradePanel(Clone)/";
		const string Confirm = "HUD/ConfirmationPanel(Clone)/yesButton";

		/// <summary>Enters the academy, taps a stat and its upgrade button.</summary>
		static void PressStatUpgrade(TestGame game, string statButton)
		{
			// A null currentPanel means no building is open. The academy is entered only then, so
			// a second call made while inside goes straight to the stat.
			if (TownPanel.currentPanel == null) game.PressBuildingButton("AcademyBuilding", "enterButton");
			game.Press("HUD/AcademyPanel/" + statButton + "/AcademyButton(Clone)");
			game.Press("HUD/AcademyPanel/infoButtons/upgradeButton");
		}

		/// <summary>What the server reports of the stats' levels (type, level pairs).</summary>
		static void SyncStatLevels(params int[] iTypeLevels)
		{
			// The arguments are flattened pairs: (TopSpeed, 1, Acceleration, 20) becomes two
			// dictionaries, each with "type" and "level". An odd count reads past the end at i + 1
			// and throws.
			List<object> levels = new List<object>();
			for (int i = 0; i < iTypeLevels.Length; i += 2)
				levels.Add(new Dictionary<string, object> { { "type", iTypeLevels[i] }, { "level", iTypeLevels[i + 1] } });
			AcademyModel.instance.SyncAcademyStatLevels(levels);
		}

		[Fact]
		public void TrainingAStatChargesItsCostRunsItsTimerAndRaisesTheRaceStat()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// A new player's Top Speed race stat starts at 0 and reads 1 once level 1 is
				// trained.
				Assert.Equal(0f, RaceController.instance.CreatePlayerCharacterRaceInfo().GetTopSpeed());
				Currency before = PlayerModel.instance.playerCurrency;
				int xp = PlayerModel.instance.currentXP;

				PressStatUpgrade(game, "topSpeedButton");
				string shown = HostConsole.Look();
				// The panel shows the next level's value (1), its gold cost (200) and its duration
				// (one minute).
				Assert.Contains("academyValueAmount2: \"1\"", shown);
				Assert.Contains("goldText: \"200\"", shown);
				Assert.Contains("timeText: \"1m 0s\"", shown);
				game.Press(UpgradePanel + "upgradeButton/AcademyPurchaseButton(Clone)");
				// The purchase is not applied at once, so the game runs until the model marks Top
				// Speed as training.
				Assert.True(game.RunUntil(() => AcademyModel.instance.upgradingStat == AcademyType.TopSpeed));
				Assert.Equal(before.Gold - 200, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(before.Beans - 50, PlayerModel.instance.playerCurrency.Beans);
				// The end is the server's, whose clock the game's reads a moment behind or ahead.
				Assert.Matches("timerText: \"(5\\d|1m 0)s\"", HostConsole.Look());

				// After 55 of the 60 seconds the level is still 0. The 10-second limit that
				// follows covers the gap between the server's clock and the game's.
				game.Run(55f);
				Assert.Equal(0, AcademyModel.instance.GetAcademyLevel(AcademyType.TopSpeed));
				Assert.True(game.RunUntil(() => AcademyModel.instance.GetAcademyLevel(AcademyType.TopSpeed) == 1, 10f));
				// Finishing this training is worth 10 XP.
				Assert.Equal(xp + 10, PlayerModel.instance.currentXP);
				Assert.Contains("levelText: \"Level 1\"", HostConsole.Look());
				Assert.Equal(1f, RaceController.instance.CreatePlayerCharacterRaceInfo().GetTopSpeed());
			}
		}

		[Fact]
		public void ATrainingIsSpedUpAndAnotherStatIsTrainedInstantlyForDiamonds()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				int diamonds = PlayerModel.instance.playerCurrency.Diamonds;
				PressStatUpgrade(game, "topSpeedButton");
				game.Press(UpgradePanel + "upgradeButton/AcademyPurchaseButton(Clone)");
				// Busy holds while a training runs; the speed-up below needs it to be set.
				Assert.True(game.RunUntil(() => AcademyModel.instance.Busy));

				// While it trains, the stat's upgrade button offers to finish it for diamonds.
				PressStatUpgrade(game, "topSpeedButton");
				game.Press(Confirm);
				Assert.True(game.RunUntil(() => AcademyModel.instance.GetAcademyLevel(AcademyType.TopSpeed) == 1));
				Assert.False(AcademyModel.instance.Busy);
				// The speed-up price is not fixed by the test, only that some diamonds were spent.
				// It is kept so the later total can be checked.
				int spedUp = diamonds - PlayerModel.instance.playerCurrency.Diamonds;
				Assert.True(spedUp > 0);

				PressStatUpgrade(game, "accelerationButton");
				// Training acceleration level 1 instantly is priced at 4 diamonds.
				Assert.Contains("diamondText: \"4\"", HostConsole.Look());
				game.Press(UpgradePanel + "instantButton/AcademyPurchaseButton(Clone)");
				game.Press(Confirm);
				Assert.True(game.RunUntil(() => AcademyModel.instance.GetAcademyLevel(AcademyType.Acceleration) == 1));
				// Both diamond spends add up: what the speed-up cost plus 4.
				Assert.Equal(diamonds - spedUp - 4, PlayerModel.instance.playerCurrency.Diamonds);
				// Only the stat is trained, not the building.
				Assert.Equal(1, AcademyModel.instance.Level);
				Assert.Equal(AcademyType.None, AcademyModel.instance.upgradingStat);
			}
		}

		[Fact]
		public void TrainingIsRefusedWithTheReasonBelowTheAcademyLevelAndAtTheMaxLevel()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// Acceleration is seeded at 20, which the panel below reports as the maximum
				// level.
				SyncStatLevels((int)AcademyType.TopSpeed, 1, (int)AcademyType.Acceleration, 20);
				int gold = PlayerModel.instance.playerCurrency.Gold;

				// Top Speed level 2 needs the Academy at level 2.
				PressStatUpgrade(game, "topSpeedButton");
				Assert.Contains("requirementTextLevel: \"Academy Lv.2\"", HostConsole.Look());
				game.Press(UpgradePanel + "upgradeButton/AcademyPurchaseButton(Clone)");
				Assert.Contains("Notification: \"Requires building Lv.2\"", HostConsole.Look());
				// A second of play lets any pending request settle, so the refusal is shown to
				// charge nothing and start nothing.
				game.Run(1f);
				Assert.Equal(AcademyType.None, AcademyModel.instance.upgradingStat);
				Assert.Equal(gold, PlayerModel.instance.playerCurrency.Gold);

				PressStatUpgrade(game, "accelerationButton");
				Assert.Contains("description: \"Acceleration is at the maximum level.\"", HostConsole.Look());
				// At the maximum level no upgrade panel is made; GameObject.Find takes the path
				// without its trailing slash.
				Assert.Null(UnityEngine.GameObject.Find(UpgradePanel.TrimEnd('/')));
			}
		}

		[Fact]
		public void ATrainedEnergyRechargeShortensTheRefillByItsPercent()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// Level 5 gives 10%: a point comes back in 405 seconds rather than 450.
				SyncStatLevels((int)AcademyType.EnergyRechargeBonus, 5);
				EnergyController energy = EnergyController.instance;
				// One pack fills the energy, and spending one point then starts the refill timer.
				// The last argument of Assert.Equal rounds to whole seconds before comparing: 450
				// × 0.9 = 405.
				energy.AddEnergyPacks(1);
				energy.RefillEnergyWithPack();
				Assert.True(energy.TrySpendEnergy(1));
				Assert.Equal(405, (energy.nextEnergyAt - GameModel.instance.GetCurrentTime()).TotalSeconds, 0);
			}
		}

		[Fact]
		public void EachStatLevelReadsItsOwnValueCostMinutesXPAndAcademyLevel()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				SyncStatLevels((int)AcademyType.StarMultiplier, 4);
				AcademyInfo star = AcademyModel.instance.GetAcademyInfo(AcademyType.StarMultiplier);
				// The star multiplier rises by 0.02 a level: 4 gives 0.08, 5 gives 0.1, 15 gives
				// 0.3 and 20 gives 0.4.
				Assert.Equal(0.08f, star.CurrentStat);
				Assert.Equal(0.1f, star.GetStatAtLevel(5));
				// The Current… members describe the next upgrade, level 5: 1000 gold, 250 beans, a
				// duration of 5, 50 XP, and Academy level 5 required.
				Assert.Equal(1000, star.CurrentUpgradeCost.Gold);
				Assert.Equal(250, star.CurrentUpgradeCost.Beans);
				Assert.Equal(5f, star.CurrentUpgradeDuration);
				Assert.Equal(50, star.CurrentUpgradeXPReward);
				Assert.Equal(5, star.CurrentUpgradeUnlockLevel);
				Assert.Equal(0.3f, star.GetStatAtLevel(15));
				Assert.Equal(0.4f, star.GetStatAtLevel(20));
			}
		}

		[Fact]
		public void UpgradingTheAcademyUnlocksTheStatsNextLevel()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				SyncStatLevels((int)AcademyType.TopSpeed, 1);
				AcademyInfo topSpeed = AcademyModel.instance.GetAcademyInfo(AcademyType.TopSpeed);
				// CheckCanUpgrade returns flags; 8 is the only one set while Top Speed level 2
				// waits on the Academy. Once the Academy reaches level 2, that bit is clear.
				Assert.Equal(8, topSpeed.CheckCanUpgrade(false));
				Currency before = PlayerModel.instance.playerCurrency;

				// What the building upgrade panel's upgrade button does.
				Assert.True(AcademyModel.instance.UpgradeBuilding());
				Assert.True(game.RunUntil(() => AcademyModel.instance.Busy));
				Assert.Equal(before.Gold - 1000, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(before.Beans - 200, PlayerModel.instance.playerCurrency.Beans);
				game.PressBuildingButton("AcademyBuilding", "upgradeButton");
				game.Press(Confirm);
				Assert.True(game.RunUntil(() => AcademyModel.instance.Level == 2));
				Assert.Contains("buildingTitleText: \"Academy Lv.2\"", HostConsole.Look());
				// The upgrade's 100 XP take a new player to level 2.
				Assert.Equal(2, PlayerModel.instance.playerLevel);
				Assert.Equal(0, topSpeed.CheckCanUpgrade(false) & 8);
			}
		}
	}
}
