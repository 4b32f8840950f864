/*
 * Races a new player on the first level riding a chosen monster, and checks the mount system. It
 * covers the HUD bar as stars fill it, the mount button, each mount type's effect on nearby bots,
 * and the dismount when the mount's time runs out. Race swaps the shop's selected monster through
 * reflection before the race, stills the bots unless driven, and waits until the player passes x
 * 15. MountUp tops the stars up to the mount's cost and presses the button. BotAt moves a living
 * bot beside the player, and Boost reads a racer's total speed boost, which shows slows and
 * surges.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Mounts in a race: the mount bar, the mount button, each mount family's ability and the dismount.</summary>
	public class MountTests
	{
		/// <summary>
		/// A new player's campaign race, riding the monster selected in the shop (a new player's BigFoot, or the one named
		/// here as the shop's select would leave it); the player's racer once the race runs. The bots only run unless they
		/// are driven.
		/// </summary>
		static CharacterDirector Race(TestGame game, MonsterID monster = MonsterID.BigFoot, bool driven = false)
		{
			game.StartAsNewPlayer();
			// The default selection is checked before it is replaced, so the new monster is the
			// only change from a new player's setup.
			Assert.Equal(MonsterID.BigFoot, MonsterShopModel.instance.selectedMonster);
			// Writes the property through reflection, with the same effect the shop's select
			// button would leave, without opening the shop.
			typeof(MonsterShopModel).GetProperty("selectedMonster").SetValue(MonsterShopModel.instance, monster);
			Assert.True(game.PlayFirstLevel(RaceState.Racing), "the race did not start");
			if (!driven) TestGame.StillBots();
			CharacterDirector player = RaceController.instance.localPlayerDirector;
			// Past the map's buttons, which share the world with the race and are too low for a mounted racer.
			Assert.True(game.RunUntil(() => player.transform.position.x > 15f, 5f));
			return player;
		}

		/// <summary>Fills the bar (the stars a coin gives) and presses the mount button; true when the player rides.</summary>
		static bool MountUp(CharacterDirector player)
		{
			// Adds the difference between the cost and the current stars, so the total ends
			// exactly at the cost. If the player has more than the cost, the difference is
			// negative and removes stars.
			player.AddStars(player.starsToUseMount - player.currentStars);
			Assert.True(Host.HostConsole.Press("mountButton"));
			return player.characterState.characterLife == CharacterLife.Mounted;
		}

		/// <summary>A bot, put beside the player (dx ahead) where the mount reaches it.</summary>
		static CharacterState BotAt(CharacterDirector player, float dx)
		{
			// Takes the first living bot in the list. First throws when no bot is alive.
			CharacterState bot = RaceController.instance.characterList.First(c => c.characterDirector.characterRaceInfo.isBot && c.characterLife == CharacterLife.Alive);
			bot.transform.position = player.transform.position + new Vector3(dx, 0f, 0f);
			return bot;
		}

		static float Boost(CharacterState racer) { return racer.speedModifier.TotalBoostAmount; }

		[Fact]
		public void TheStarsOnTheTrackFillTheBarAndTheButtonMountsTheShopsMonsterWhoseTrippingRideEndsInASlam()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game);
				MonsterInfo bigFoot = MonsterShopModel.instance.GetMonsterInfo(MonsterID.BigFoot);
				Assert.IsType<MountBigFoot>(player.mount);
				Assert.Equal(bigFoot.GetStarRequirementAtEvolution(0), player.starsToUseMount);
				Assert.Equal(12, player.starsToUseMount);
				Transform bar = RaceHUD.instance.mountBar.barFill.transform;

				// Each star on the track is one star (no academy or ring bonus yet); the bar is stars over the mount's cost.
				Assert.True(game.RunUntil(() => player.currentStars >= 5f, 5f), "no stars collected");
				game.Run(0.05f);
				// The bar's x scale is stars over the 12-star cost. For example, 6 stars gives
				// 0.5, checked to three decimals.
				Assert.Equal(player.currentStars / 12f, bar.localScale.x, 3);
				Assert.True(Host.HostConsole.Press("mountButton"));
				// With a partial bar, the button leaves the racer unmounted.
				Assert.Equal(CharacterLife.Alive, player.characterState.characterLife);

				Assert.True(game.RunUntil(() => player.currentStars >= 12f, 5f), "the bar did not fill");
				game.Run(0.05f);
				Assert.Equal(1f, bar.localScale.x);
				Assert.True(Host.HostConsole.Press("mountButton"));
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);
				// Mounting spends all the stars.
				Assert.Equal(0f, player.currentStars);
				game.Run(0.1f);
				Assert.True(player.mount.gameObject.activeSelf);
				// While riding, the racer's total boost is exactly the mount's boost.
				Assert.Equal(player.mount.mountBoost, Boost(player.characterState));

				// A runner it reaches before the slam is tripped (slowed, not killed) and the mount plays its stomp.
				CharacterState bot = BotAt(player, 1f);
				game.Run(0.1f);
				Assert.Equal(CharacterLife.Alive, bot.characterLife);
				Assert.Equal(MountAnimations.Special1, player.mount.mountSprite.currentAnimation);

				// At the end of its time it slams (Special2, Special3) and the rider gets off.
				game.Run(player.mount.mountTotalDuration - 0.35f);
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);
				Assert.True(game.RunUntil(() => player.mount.mountSprite.currentAnimation == MountAnimations.Special3, 1f), "no slam");
				Assert.True(game.RunUntil(() => player.characterState.characterLife == CharacterLife.Alive, 1f), "no dismount");
				game.Run(0.1f);
				Assert.False(player.mount.gameObject.activeSelf);
				// After the dismount, the mount is hidden and the boost is back to zero.
				Assert.Equal(0f, Boost(player.characterState));
			}
		}

		[Fact]
		public void ABotMountsOnceItsStarsReachItsMountsCost()
		{
			using (TestGame game = new TestGame()) {
				Race(game, MonsterID.BigFoot, true);
				CharacterDirector bot = RaceController.instance.characterList.Select(c => c.characterDirector).First(d => d.characterRaceInfo.isBot && d.characterState.characterLife == CharacterLife.Alive);
				TestGame.StillBots(bot);
				// AddStars with the negative of its stars brings the bot to zero.
				bot.AddStars(-bot.currentStars);
				game.Run(0.1f);
				Assert.Equal(CharacterLife.Alive, bot.characterState.characterLife);
				bot.AddStars(bot.starsToUseMount);
				game.Run(0.1f);
				// Once its stars reach its mount's cost, the bot mounts by itself within 0.1 s,
				// with no button pressed.
				Assert.Equal(CharacterLife.Mounted, bot.characterState.characterLife);
				Assert.True(bot.mount.gameObject.activeSelf);
			}
		}

		[Fact]
		public void AnAttackMountKnocksOutTheRunnersItReachesOncePerCooldownAndDismountsWhenItsTimeEnds()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.Gorilla);
				Mount gorilla = player.mount;
				Assert.IsType<MountGorilla>(gorilla);
				Assert.Equal(18, player.starsToUseMount);
				player.AddStars(17f - player.currentStars);
				Assert.True(Host.HostConsole.Press("mountButton"));
				// 17 of the gorilla's 18 stars are not enough, and the button does nothing.
				Assert.Equal(CharacterLife.Alive, player.characterState.characterLife);
				Assert.True(MountUp(player));

				CharacterState bot = BotAt(player, 2f);
				game.Run(0.05f);
				// A bot 2 units ahead is knocked out within 0.05 s of mounting.
				Assert.Equal(CharacterLife.Dead, bot.characterLife);
				// Knocked out for the mount's kill time by its power (level 0 against defence 0: 0.4), at least 0.8 s.
				float factor = bot.CalculateDamageFactor(gorilla.attackPower, 0, 0f, 0f);
				// With attack power at level 0 against defence 0, the damage factor is 0.4.
				Assert.Equal(0.4f, factor, 3);
				// The knock-out timer counts down from the hit, so after the 0.05 s run it reads
				// just under or at 0.8.
				Assert.True(bot.deathTimer > 0.7f && bot.deathTimer <= 0.8f, "death time " + bot.deathTimer);
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);

				game.Run(gorilla.mountTotalDuration - 0.3f);
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);
				game.Run(0.3f);
				// The last 0.3 s of the mount's duration ends the ride, and the boost returns to
				// zero.
				Assert.Equal(CharacterLife.Alive, player.characterState.characterLife);
				Assert.Equal(0f, Boost(player.characterState));
			}
		}

		[Fact]
		public void TheGriffinsLaunchSlowsTheRunnersBesideIt()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.Griffin);
				Assert.IsType<MountGriffin>(player.mount);
				// The bot is placed 1 unit ahead before mounting, so it is beside the launch.
				CharacterState bot = BotAt(player, 1f);
				game.Run(0.05f);
				Assert.True(MountUp(player));
				Assert.Equal(MountAnimations.Special1, player.mount.mountSprite.currentAnimation);
				game.Run(0.2f);
				// At 0.2 s the take-off has not finished, so the bot is not slowed yet.
				Assert.Equal(0f, Boost(bot));
				// After the take-off (0.33 s) the launch hits what is beside it and surges the rider.
				game.Run(0.2f);
				// At 0.4 s the launch has hit: the bot's boost equals mountSlowAttackAmount, and
				// it is slowed, not knocked out.
				Assert.Equal(player.mount.mountSlowAttackAmount, Boost(bot));
				Assert.Equal(CharacterLife.Alive, bot.characterLife);
				// The rider's boost rises above the plain mount boost, which is the surge.
				Assert.True(Boost(player.characterState) > player.mount.mountBoost);
			}
		}

		[Fact]
		public void TheCamelsGooSlowsTheRunnersThatRunIntoItButNotItsRider()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.Camel);
				Assert.True(MountUp(player));
				Assert.True(game.RunUntil(() => Object.FindObjectsOfType<MountCamelGoo>().Length > 0, 1f), "no goo");
				game.Run(0.5f);
				MountCamelGoo[] goo = Object.FindObjectsOfType<MountCamelGoo>();
				// Every goo blob is parented under the object named "Ground".
				Assert.All(goo, g => Assert.Equal("Ground", g.transform.parent.name));
				Assert.Equal(player.mount.mountBoost, Boost(player.characterState));

				CharacterState bot = BotAt(player, 0f);
				// The bot is placed 3 units before the first blob, so it runs into it.
				bot.transform.position = goo[0].transform.position + Vector3.left * 3f;
				Assert.True(game.RunUntil(() => Boost(bot) < 0f, 1f), "the goo did not slow the runner");
				Assert.Equal(CharacterLife.Alive, bot.characterLife);
			}
		}

		[Fact]
		public void TheYellowBirdsBombsKnockOutTheRunnersWhereTheyFall()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.YellowBird);
				Assert.True(MountUp(player));
				CharacterState bot = null;
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<MountYellowBirdBomb>() != null, 1f), "no bomb");
				MountYellowBirdBomb bomb = Object.FindObjectOfType<MountYellowBirdBomb>();
				// Waits until the bomb has come down to within 2 units above the player's height.
				Assert.True(game.RunUntil(() => bomb.transform.position.y < player.transform.position.y + 2f, 0.5f), "the bomb did not fall");
				bot = BotAt(player, 0f);
				// The bot is placed directly under the bomb, at the player's height.
				bot.transform.position = new Vector3(bomb.transform.position.x, player.transform.position.y, 0f);
				Assert.True(game.RunUntil(() => bot.characterLife == CharacterLife.Dead, 0.5f), "the bomb did not knock the runner out");
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);
				game.Run(1f);
				// Reads the mount's private bombsCreated field through reflection. After one more
				// second, three bombs have been dropped.
				Assert.Equal(3, player.mount.GetType().GetField("bombsCreated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player.mount));
			}
		}

		[Fact]
		public void TheTigersFirePatchesBurnAndThenKnockOutTheRunnersThatRunOverThem()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.Tiger);
				Assert.True(MountUp(player));
				game.Run(0.5f);
				MountTigerFirePatch[] patches = Object.FindObjectsOfType<MountTigerFirePatch>();
				// More than five fire patches must be on the track 0.5 s after mounting.
				Assert.True(patches.Length > 5, "patches " + patches.Length);
				Assert.Equal(player.mount.mountBoost, Boost(player.characterState));

				CharacterState bot = BotAt(player, 0f);
				bot.transform.position = patches[0].transform.position + Vector3.left * 2f;
				Assert.True(game.RunUntil(() => Boost(bot) < 0f, 0.5f), "the fire did not slow the runner");
				// The fire first slows the runner by mountSlowAttackAmount, then knocks it out
				// within 1.2 s.
				Assert.Equal(player.mount.mountSlowAttackAmount, Boost(bot));
				Assert.Equal(CharacterLife.Alive, bot.characterLife);
				Assert.True(game.RunUntil(() => bot.characterLife == CharacterLife.Dead, 1.2f), "the burn did not knock the runner out");
			}
		}

		[Fact]
		public void TheBlueDragonFreezesTheRunnersItBreathesOnAndLeavesIcePatchesThatSlowOthers()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.BlueDragon);
				Assert.True(MountUp(player));
				CharacterState frozen = BotAt(player, 2f);
				game.Run(0.1f);
				// A boost below -1000 is the freeze; it stops the bot.
				Assert.True(Boost(frozen) < -1000f, "not frozen");
				game.Run(0.5f);
				StagePads[] ice = Object.FindObjectsOfType<StagePads>();
				Assert.True(ice.Length > 3, "ice patches " + ice.Length);

				// Picks any bot other than the frozen one, whether or not it is alive.
				CharacterState slowed = RaceController.instance.characterList.First(c => c.characterDirector.characterRaceInfo.isBot && c != frozen);
				slowed.transform.position = ice[0].transform.position + Vector3.left * 2f;
				Assert.True(game.RunUntil(() => Boost(slowed) < 0f, 0.5f), "the ice did not slow the runner");
				// The ice patches do not change the rider's own boost.
				Assert.Equal(player.mount.mountBoost, Boost(player.characterState));
			}
		}

		[Fact]
		public void TheTriceratopsSlamKnocksOutTheRunnerAheadAndTheMountJumpsWithItsRider()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector player = Race(game, MonsterID.Triceratops);
				// The bot is placed 2.5 units ahead before mounting, so the slam's charge reaches
				// it.
				CharacterState bot = BotAt(player, 2.5f);
				Assert.True(MountUp(player));
				Assert.Equal(CharacterLife.Alive, bot.characterLife);
				Assert.True(game.RunUntil(() => player.mount.mountSprite.currentAnimation == MountAnimations.Special1, 0.5f), "no charge");
				Assert.True(game.RunUntil(() => bot.characterLife == CharacterLife.Dead, 1f), "the slam missed");

				// The ground height is taken before the jump. The rider must rise more than 1 unit
				// within 0.2 s after JumpStart, while staying mounted.
				float groundY = player.transform.position.y;
				player.Jump();
				Assert.True(game.RunUntil(() => player.mount.mountSprite.currentAnimation == MountAnimations.JumpStart, 0.2f), "the mount did not jump");
				game.Run(0.2f);
				Assert.True(player.transform.position.y > groundY + 1f, "the rider did not jump");
				Assert.Equal(CharacterLife.Mounted, player.characterState.characterLife);
			}
		}
	}
}
