/*
 * Runs a new player through the monster shop in town and checks gold, diamonds, beans, XP and
 * levels after each step. The helpers stack up: Enter opens the shop from its building, and
 * PressMonster presses the active button for a monster. PressUpgrade opens that monster's popup
 * and presses its upgrade button, and Yes confirms an open alert by its title. Hatch and
 * InstantUpgrade combine these, then wait for the monster's level to change. HoursPass moves the
 * game's clock ahead by handing the server-time handler a reply built in the test, which makes
 * timed bean production testable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Monster shop: hatch, buy, select, upgrade, evolve, harvest, upgrade the shop.</summary>
	public class MonsterShopTests
	{
		static MonsterShopModel Shop { get { return MonsterShopModel.instance; } }
		static Currency Purse { get { return PlayerModel.instance.playerCurrency; } }

		static void PressMonster(TestGame game, MonsterID id)
		{
			// Several buttons can carry the same monster id, so only the one active in the
			// hierarchy is pressed. First throws when there is none.
			MonsterShopButton button = UnityEngine.Object.FindObjectsOfType<MonsterShopButton>().First(b => b.buttonMonsterID == id && b.gameObject.activeInHierarchy);
			Assert.True(button.GetComponent<tk2dButton>().Press());
			game.Run(0.5f);
		}

		/// <summary>Yes on the open panel with that title.</summary>
		static void Yes(TestGame game, string title)
		{
			game.Run(0.5f);
			// Takes the last active panel with that title in the order FindObjectsOfType returns
			// them. If none is found, the failure message lists every panel title present.
			AlertPanelScript panel = UnityEngine.Object.FindObjectsOfType<AlertPanelScript>().LastOrDefault(p => p.title.Text == title && p.gameObject.activeInHierarchy);
			Assert.True(panel != null, "no panel " + title + ": " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AlertPanelScript>().Select(p => p.title.Text)));
			Assert.True(panel.yesButton.Press());
			game.Run(0.5f);
		}

		/// <summary>Into the shop from the town: the hatch panel while a monster can hatch (a new player's Camel), else the shop panel.</summary>
		static void Enter(TestGame game)
		{
			game.PressBuildingButton("MonsterShopBuilding", "enterButton");
			game.Run(1f);
		}

		static void Hatch(TestGame game, MonsterID id)
		{
			Enter(game);
			PressMonster(game, id);
			game.Press("hatchButton");
			Assert.True(game.RunUntil(() => Shop.GetMonsterLevel(id) == 1), "not hatched");
		}

		/// <summary>The shop panel's popup on the monster, then its upgrade (or evolve, or speed-up) button.</summary>
		static void PressUpgrade(TestGame game, MonsterID id)
		{
			// Enter runs only when no town panel is open, so repeated upgrades reuse the shop
			// panel that is already showing.
			if (TownPanel.currentPanel == null) Enter(game);
			PressMonster(game, id);
			Assert.True(MonsterShopPanel.instance.upgradeButton.Press());
			game.Run(0.5f);
		}

		static void InstantUpgrade(TestGame game, MonsterID id)
		{
			int level = Shop.GetMonsterLevel(id);
			PressUpgrade(game, id);
			game.Press("MonsterInstantButton(Clone)");
			Yes(game, "Instant Upgrade");
			// The level must rise by exactly one from where it was before the press.
			Assert.True(game.RunUntil(() => Shop.GetMonsterLevel(id) == level + 1), "no instant upgrade");
		}

		/// <summary>The server's clock (and so the game's) reads iHours later.</summary>
		static void HoursPass(double iHours)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			// The reply carries UTC now plus the given hours, formatted to milliseconds. The
			// handler takes this as the server's current time.
			reply["server_time"] = (DateTime.UtcNow + TimeSpan.FromHours(iHours)).ToString("yyyy-MM-ddTHH:mm:ss.fff");
			ServerVarsModel.instance.SyncServerTimeSuccessfulHandler(reply, null);
		}

		[Fact]
		public void TheFirstMonsterHatchesForItsBaseCost()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// A new player rides BigFoot from the start; the first hatch is the next monster.
				Assert.Equal(MonsterID.BigFoot, Shop.selectedMonster);
				Assert.Equal(new[] { MonsterID.Camel }, Shop.HatchableMonsterList);
				Hatch(game, MonsterID.Camel);
				// After the Camel hatches, the player has 800 gold and 10 XP, and no monster is
				// left to hatch.
				Assert.Equal(800, Purse.Gold);
				Assert.Equal(10, PlayerModel.instance.currentXP);
				Assert.False(Shop.CanHatchMonster);
				Assert.Null(MonsterHatchPanel.instance);
			}
		}

		[Fact]
		public void AnotherMonsterIsBoughtAtTheNextShopLevelAndSelected()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Hatch(game, MonsterID.Camel);
				// The shop's instant upgrade is started on the model directly, then confirmed on
				// its panel.
				Shop.InstantUpgrade();
				Yes(game, "Instant Upgrade");
				Assert.True(game.RunUntil(() => Shop.Level == 2));
				// At shop level 2, YellowBird becomes the only hatchable monster.
				Assert.Equal(new[] { MonsterID.YellowBird }, Shop.HatchableMonsterList);
				Hatch(game, MonsterID.YellowBird);
				Assert.Equal(500, Purse.Gold);

				Enter(game);
				PressMonster(game, MonsterID.YellowBird);
				Assert.True(MonsterShopPanel.instance.selectButton.Press());
				TownPanel.currentPanel.Hide();
				// The selection is checked after the panel is hidden, by waiting until the model
				// reports YellowBird.
				Assert.True(game.RunUntil(() => Shop.selectedMonster == MonsterID.YellowBird), "not selected");
			}
		}

		[Fact]
		public void AMonsterUpgradesBySpeedUpInstantlyAndOnItsTimer()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Hatch(game, MonsterID.Camel);
				PressUpgrade(game, MonsterID.BigFoot);
				game.Press("MonsterUpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.upgradingMonster == MonsterID.BigFoot && Shop.Busy));
				// Starting the timed upgrade leaves 600 gold and marks the shop busy with BigFoot.
				Assert.Equal(600, Purse.Gold);
				PressUpgrade(game, MonsterID.BigFoot);
				// While BigFoot is upgrading, the same upgrade button leads to a "Speed Up" alert
				// instead.
				Yes(game, "Speed Up");
				Assert.True(game.RunUntil(() => Shop.GetMonsterLevel(MonsterID.BigFoot) == 2), "not sped up");
				Assert.False(Shop.Busy);

				PressUpgrade(game, MonsterID.BigFoot);
				game.Press("MonsterUpgradeButton(Clone)");
				Assert.True(game.RunUntil(() => Shop.Busy));
				// Still level 2 at 110 s and level 3 at 125 s, so the upgrade timer ends between
				// the two.
				game.Run(110f);
				Assert.Equal(2, Shop.GetMonsterLevel(MonsterID.BigFoot));
				game.Run(15f);
				Assert.Equal(3, Shop.GetMonsterLevel(MonsterID.BigFoot));

				int diamonds = Purse.Diamonds;
				InstantUpgrade(game, MonsterID.BigFoot);
				// This instant upgrade costs 5 diamonds, and upgrading a monster leaves the shop's
				// own level at 1.
				Assert.Equal(diamonds - 5, Purse.Diamonds);
				Assert.Equal(1, Shop.Level);
			}
		}

		[Fact]
		public void AMonsterEvolvesAtItsStageCapWithItsGemsAndNotBefore()
		{
			// The server's record holds the gems (its start setting).
			Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", "red_1=3");
			TestGame game;
			try { game = new TestGame(); } finally { Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", null); }
			using (game) {
				game.StartAsNewPlayer();
				Hatch(game, MonsterID.Camel);
				MonsterInfo bigFoot = Shop.GetMonsterInfo(MonsterID.BigFoot);
				// Evolving fails before BigFoot reaches its stage cap of level 10.
				Assert.False(Shop.EvolveMonster(MonsterID.BigFoot));
				while (bigFoot.Level < 10) InstantUpgrade(game, MonsterID.BigFoot);
				Assert.Equal(0, bigFoot.Evolution);

				PressUpgrade(game, MonsterID.BigFoot);
				game.Press("evolveButton");
				Yes(game, "Big Foot");
				// Evolving takes BigFoot from level 10 to 11 and from evolution 0 to 1.
				Assert.True(game.RunUntil(() => bigFoot.Level == 11), "not evolved");
				Assert.Equal(1, bigFoot.Evolution);
				// The panels number the stages from 1 (the monster panel's "Evolve" + Evolution + 1).
				Assert.Contains(UnityEngine.Object.FindObjectsOfType<AlertPanelScript>(), p => p.description.Text == "Big Foot evolved from evolution 1 to 2!");
				// The evolve spent all three red level-1 gems.
				Assert.Equal(0, RingShopModel.instance.GetGemCount(GemColor.Red, 1));
				Assert.Equal(10, bigFoot.CurrentEvolutionStarRequired);
				// The new stage needs 10 stars and caps at level 20.
				Assert.Equal(20, bigFoot.CurrentEvolutionMaxLevel);

				// A second start takes the server's record: the gems spent, the XP of the hatch, the upgrades and the evolve.
				int xp = PlayerModel.instance.currentXP;
				// Starting again reloads the player from the server, so the asserts that follow
				// read the server's saved record rather than local state.
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced && Shop.MonsterSynced), "no second start");
				Assert.Equal(11, Shop.GetMonsterLevel(MonsterID.BigFoot));
				Assert.Equal(0, RingShopModel.instance.GetGemCount(GemColor.Red, 1));
				Assert.Equal(xp, PlayerModel.instance.currentXP);
			}
		}

		[Fact]
		public void TheWoodTheMonstersProducedIsCollectedIntoThePlayersWood()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// At 30 beans per hour, HoursPass(2) makes 60 beans waiting in the shop.
				Assert.Equal(30f, Shop.GetBeanPerHour());
				HoursPass(2);
				Assert.True(game.RunUntil(() => Shop.monsterShopBeans > 0));
				Assert.Equal(60, Shop.monsterShopBeans);
				Assert.True(MonsterShopBuilding.instance.button.Press());
				// Pressing the building collects the beans; the player's total must reach 1060.
				Assert.True(game.RunUntil(() => Purse.Beans == 1060), "not collected: " + Purse.Beans);
				Assert.Equal(0, Shop.monsterShopBeans);
			}
		}

		/// <summary>The town's upgrade button: while a monster waits to hatch it says to hatch it first, then it opens the upgrade panel.</summary>
		[Fact]
		public void TheShopUpgradesFromTheTownOnceTheWaitingMonsterHatched()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.Equal("1", MonsterShopBuilding.instance.buildingLevelText.Text);
				game.PressBuildingButton("MonsterShopBuilding", "upgradeButton");
				// This first press comes while the Camel still waits to hatch, so Yes answers that
				// alert.
				Yes(game, "Upgrade");
				Hatch(game, MonsterID.Camel);
				game.PressBuildingButton("MonsterShopBuilding", "upgradeButton");
				game.Run(0.5f);
				// The instant button's tk2dButton is on a child object, so GetComponentInChildren
				// finds it.
				Assert.True(UnityEngine.Object.FindObjectOfType<BuildingUpgradePanelScript>().instantButton.GetComponentInChildren<tk2dButton>().Press());
				Yes(game, "Instant Upgrade");
				Assert.True(game.RunUntil(() => Shop.Level == 2));
				Assert.Equal("2", MonsterShopBuilding.instance.buildingLevelText.Text);
			}
		}

		[Fact]
		public void TheShopUpgradesOnItsTimer()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(Shop.UpgradeBuilding());
				Assert.True(game.RunUntil(() => Shop.Busy));
				// The purse is compared through ToString, so all four of its amounts must match at
				// once.
				Assert.Equal(new Currency(0, 800, 0, 100).ToString(), Purse.ToString());
				// 70 s is enough for the shop's upgrade timer, and level 2 raises bean capacity to
				// 4000.
				game.Run(70f);
				Assert.Equal(2, Shop.Level);
				Assert.Equal(4000, Shop.CurrentBeanCapacity);
			}
		}
	}
}
