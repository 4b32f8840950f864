/*
 * Drives the ring shop through its panel buttons and checks the shop model, the player's ring
 * bonus and the panel's timers. Each test starts a new player whose server record holds the listed
 * gems, and the ring shop panel is already open. Helpers press panel parts, confirm the newest yes
 * panel, and weld a ring and speed it up. Nearly every press is followed by half a second of
 * frames, so the server's answer lands before the next check. ClockOn moves the game's clock by
 * passing a made-up time reply to the server-time sync handler, so hours go by without waiting.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Ring shop: weld, collect, equip, glowstone, salvage, refusals, upgrade.</summary>
	public class RingShopTests
	{
		/// <summary>A new player whose server record holds these gems (the server stand-in's start setting).</summary>
		static TestGame StartWithGems(string gems)
		{
			// The variable is set only around the constructor, which creates the
			// GameServerProcess. The finally clears it even when construction throws, so games
			// made later in the same process start without these gems.
			Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", gems);
			TestGame game;
			try { game = new TestGame(); } finally { Environment.SetEnvironmentVariable("GAME_SERVER_START_GEMS", null); }
			game.StartAsNewPlayer();
			// The shop is entered last, so every test begins with the ring shop panel showing.
			game.PressBuildingButton("RingShopBuilding", "enterButton");
			return game;
		}

		/// <summary>
		/// This is read on each use rather than stored, so it always gives the model instance that
		/// exists at that moment.
		/// </summary>
		static RingShopModel Shop { get { return RingShopModel.instance; } }

		/// <summary>Presses the button inside a part of the ring shop panel (a gem place, a ring slot, the speed-up place).</summary>
		static void PressIn(TestGame game, string part)
		{
			// The part is found by its path under HUD/RingShopPanel. The button is searched on the
			// part's own object and on its children. The assert names the part when the button
			// refuses the press.
			Assert.True(GameObject.Find("HUD/RingShopPanel/" + part).GetComponentInChildren<tk2dButton>().Press(), "could not press " + part);
			game.Run(0.5f);
		}

		/// <summary>Yes on the newest confirmation panel.</summary>
		static void Confirm(TestGame game)
		{
			// Only panels whose yes button is active count, so a closing or hidden panel is
			// skipped. Last throws when no such panel is showing.
			AlertPanelScript panel = UnityEngine.Object.FindObjectsOfType<AlertPanelScript>().Last(p => p.yesButton != null && p.yesButton.gameObject.activeInHierarchy);
			Assert.True(panel.yesButton.Press());
			game.Run(0.5f);
		}

		/// <summary>Welds a ring of that gem and speeds the weld up: the ring comes out of the furnace.</summary>
		static Ring WeldAndCollect(TestGame game, string gem)
		{
			PressIn(game, gem);
			// RunUntil gives up after its default 20 seconds of frames.
			Assert.True(game.RunUntil(() => Shop.weldingRing != null), "no weld");
			Ring ring = Shop.weldingRing;
			PressIn(game, "ringInfoBox/weldingRingBox/speedUpButtonTransform");
			Confirm(game);
			// Waiting only for the ring to leave the furnace is not enough; the shop must also
			// stop being busy before the next weld can start.
			Assert.True(game.RunUntil(() => Shop.weldingRing == null && !Shop.Busy), "the weld did not finish");
			// The game drops a call repeated within ServerVarsModel.minSecondToMakeSameServerCall of real time, as a next weld's would be.
			System.Threading.Thread.Sleep((int)(ServerVarsModel.minSecondToMakeSameServerCall * 1000) + 50);
			// This is the object captured while it was in the furnace, so callers can find it by
			// reference among the shop's rings.
			return ring;
		}

		/// <summary>
		/// This is the player's total bonus for the ring's first stat, not the ring's own value. It
		/// reads 0 while the ring is welding and 0.05 once a level-1 ring is collected.
		/// </summary>
		static float Bonus(Ring ring) { return PlayerModel.instance.GetRingBonus(ring.stats[0].ringStatID); }

		/// <summary>The server's clock, and so the game's, goes on by that many hours (the game syncs its clock with the server's).</summary>
		static void ClockOn(double hours)
		{
			System.Collections.Generic.Dictionary<string, object> reply = new System.Collections.Generic.Dictionary<string, object>();
			// The time is measured from the real current time each call, not added on.
			// ClockOn(2.9) followed by ClockOn(3.1) leaves the clock 3.1 hours ahead, not 6.0. The
			// time is written to the second, with no zone.
			reply[GHConst.field_server_time] = DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-ddTHH:mm:ss");
			// The success handler is called directly, with no request made to the server.
			ServerVarsModel.instance.SyncServerTimeSuccessfulHandler(reply, null);
		}

		[Fact]
		public void WeldingARingTakesSevenGemsRunsATimerThenTheRingIsCollected()
		{
			// Eight gems are one more than a weld needs, so the count after the weld shows exactly
			// seven were taken: 8 - 7 = 1.
			using (TestGame game = StartWithGems("red_1=8")) {
				Assert.Equal(8, Shop.GetGemCount(GemColor.Red, 1));
				PressIn(game, "gemRed1");
				Assert.True(game.RunUntil(() => Shop.weldingRing != null));
				Assert.Equal(1, Shop.GetGemCount(GemColor.Red, 1));
				Assert.True(Shop.Busy);
				Assert.True(RingShopPanel.instance.weldingTimer.gameObject.activeSelf);
				Ring ring = Shop.weldingRing;
				PressIn(game, "ringInfoBox/weldingRingBox/speedUpButtonTransform");
				Confirm(game);
				// Collection puts the same ring object into the shop's rings and empties both the
				// furnace and the gem-shop ring.
				Assert.True(game.RunUntil(() => Shop.GetAllRings().Contains(ring)), "the welded ring was not collected");
				Assert.Null(Shop.weldingRing);
				Assert.Null(Shop.gemShopRing);
			}
		}

		[Fact]
		public void AnEquippedRingAddsItsStatToThePlayersRingBonus()
		{
			using (TestGame game = StartWithGems("red_1=7")) {
				PressIn(game, "gemRed1");
				Assert.True(game.RunUntil(() => Shop.weldingRing != null));
				Ring ring = Shop.weldingRing;
				// A ring in the furnace adds nothing yet; the bonus appears only after collection.
				Assert.Equal(0f, Bonus(ring));
				PressIn(game, "ringInfoBox/weldingRingBox/speedUpButtonTransform");
				Confirm(game);
				Assert.True(game.RunUntil(() => Shop.GetAllRings().Contains(ring)));
				// The comparison is to 4 decimal places.
				Assert.Equal(0.05f, Bonus(ring), 4);
			}
		}

		[Fact]
		public void AGlowstoneDoublesTheRingsBonusForThreeHoursThenRunsOut()
		{
			// The start setting can list several items separated by commas; here one glowstone is
			// added to the gems.
			using (TestGame game = StartWithGems("red_1=7,glowstones=1")) {
				Ring ring = WeldAndCollect(game, "gemRed1");
				Assert.Equal(1, Shop.GetGlowStoneCount());
				Assert.True(RingShopPanel.instance.glowStoneButton.Press());
				game.Run(0.5f);
				Confirm(game);
				Assert.True(game.RunUntil(() => ring.GlowstoneActive));
				Assert.Equal(0, Shop.GetGlowStoneCount());
				// The glowstone doubles the level-1 ring's 0.05 to 0.10.
				Assert.Equal(0.10f, Bonus(ring), 4);
				Assert.True(RingShopPanel.instance.glowstoneTimer.gameObject.activeSelf);
				ClockOn(2.9);
				Assert.True(ring.GlowstoneActive);
				// At 3.1 hours the three hours have passed. The 1.5 seconds of frames let the game
				// notice the end before the ring, the timer and the bonus are checked.
				ClockOn(3.1);
				game.Run(1.5f);
				Assert.False(ring.GlowstoneActive);
				Assert.False(RingShopPanel.instance.glowstoneTimer.gameObject.activeSelf);
				Assert.Equal(0.05f, Bonus(ring), 4);
			}
		}

		[Fact]
		public void SalvagingARingGivesAGemALevelUpAndTakesItsBonus()
		{
			using (TestGame game = StartWithGems("red_1=7")) {
				// The seven red level-1 gems all go into the weld, so none are left before the
				// salvage.
				Ring ring = WeldAndCollect(game, "gemRed1");
				Assert.True(RingShopPanel.instance.salvageButton.Press());
				game.Run(0.5f);
				Confirm(game);
				Assert.True(game.RunUntil(() => Shop.GetAllRings().Length == 0));
				// Salvage gives back one gem a level higher (red level 2), not the seven it was
				// made from.
				Assert.Equal(1, Shop.GetGemCount(GemColor.Red, 2));
				Assert.Equal(0, Shop.GetGemCount(GemColor.Red, 1));
				Assert.Equal(0f, Bonus(ring));
				// More frames run after the salvage so that errors raised by later panel updates
				// are also caught.
				game.Run(1.5f);
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void WeldingIsRefusedWithTooFewGemsOrWithTheRingSlotsFull()
		{
			// Six red gems are one short of a weld. The 21 blue gems cover three welds of seven.
			using (TestGame game = StartWithGems("red_1=6,blue_1=21")) {
				PressIn(game, "gemRed1");
				// Nothing waits for a weld here: one second passes, then the furnace must still be
				// empty and no gem taken.
				game.Run(1f);
				Assert.Null(Shop.weldingRing);
				Assert.Equal(6, Shop.GetGemCount(GemColor.Red, 1));

				Ring first = WeldAndCollect(game, "gemBlue1");
				Ring second = WeldAndCollect(game, "gemBlue1");
				// The level-1 shop has one ring slot. The first ring fills it, and the second ring
				// waits as the gem-shop ring.
				Assert.Equal(new[] { first }, Shop.GetAllRings());
				Assert.Same(second, Shop.gemShopRing);
				Assert.True(RingShopPanel.instance.slotsFullInfoText.gameObject.activeSelf);
				// Seven blue gems are still enough for a weld (21 - 14 = 7), so this refusal comes
				// from the full slots, not from too few gems.
				PressIn(game, "gemBlue1");
				game.Run(1f);
				Assert.Null(Shop.weldingRing);
				Assert.Equal(7, Shop.GetGemCount(GemColor.Blue, 1));
			}
		}

		[Fact]
		public void UpgradingTheShopRaisesItsLevelAndGivesASecondRingSlot()
		{
			// An empty setting starts the player with no gems.
			using (TestGame game = StartWithGems("")) {
				Assert.Equal(1, Shop.CurrentRingSlot);
				Assert.Equal("1", RingShopBuilding.instance.buildingLevelText.Text);
				game.PressBuildingButton("RingShopBuilding", "upgradeButton");
				Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuildingUpgradePanelScript>() != null, 2f), "no upgrade panel");
				Assert.True(UnityEngine.Object.FindObjectOfType<BuildingUpgradePanelScript>().upgradeButton.GetComponentInChildren<tk2dButton>().Press());
				Assert.True(game.RunUntil(() => Shop.Busy));
				// The upgrade takes all of the new player's starting gold (1000 down to 0).
				Assert.Equal(0, PlayerModel.instance.playerCurrency.Gold);
				// Up to 90 seconds of frames are allowed, since this upgrade is not sped up.
				Assert.True(game.RunUntil(() => Shop.Level == 2, 90f), "the upgrade did not finish");
				Assert.Equal(2, Shop.CurrentRingSlot);
				Assert.Equal("2", RingShopBuilding.instance.buildingLevelText.Text);
			}
		}

		[Fact]
		public void ALevelTwoRingWeldsForFourHoursAndGivesTenPercent()
		{
			using (TestGame game = StartWithGems("blue_2=7")) {
				PressIn(game, "gemBlue2");
				Assert.True(game.RunUntil(() => Shop.weldingRing != null));
				TimeSpan left = Shop.BusyEndTime - GameModel.instance.GetCurrentTime();
				// The range starts a little below 4 hours to allow for the frames that ran between
				// the weld starting and this check.
				Assert.InRange(left.TotalHours, 3.99, 4.0);
				Ring ring = Shop.weldingRing;
				PressIn(game, "ringInfoBox/weldingRingBox/speedUpButtonTransform");
				Confirm(game);
				Assert.True(game.RunUntil(() => Shop.GetAllRings().Contains(ring)));
				// A level-2 ring gives 0.10, twice the level-1 ring's 0.05.
				Assert.Equal(0.10f, Bonus(ring), 4);
			}
		}
	}
}
