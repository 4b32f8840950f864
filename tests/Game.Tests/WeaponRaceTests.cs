using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Weapons in a race: the weapon button, each family's weapon, the hit racer's reaction, the cooldown.</summary>
	public class WeaponRaceTests
	{
		/// <summary>The first level from the map, until its racers run; the bots only run unless they are driven.</summary>
		static RaceController Race(TestGame game, bool driven = false)
		{
			game.StartAsNewPlayer();
			Assert.True(game.PlayFirstLevel(RaceState.Racing), "the race did not start");
			if (!driven) TestGame.StillBots();
			return RaceController.instance;
		}

		static CharacterDirector[] Bots(RaceController race)
		{
			return race.characterList.Select(c => c.characterDirector).Where(d => d.characterRaceInfo.isBot).ToArray();
		}

		[Fact]
		public void TheWeaponFromAnItemBoxFiresFromTheButtonOnlyOffCooldownAndItsMissileDownsARacerWhoRecovers()
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				CharacterDirector player = race.localPlayerDirector;
				// The first item box: on the first level it always gives the homing missile.
				Assert.True(game.RunUntil(() => player.heldWeapon != WeaponID.None, 5f), "no weapon from the item box");
				Assert.Equal(WeaponID.HomingMissile, player.heldWeapon);

				player.BlockWeapon(1f);
				RaceHUD.instance.weaponButton.weaponButton.Press();
				game.Run(0.3f);
				Assert.Null(Object.FindObjectOfType<HomingMissileWeaponManager>());
				Assert.Equal(WeaponID.HomingMissile, player.heldWeapon);

				game.Run(1f);
				RaceHUD.instance.weaponButton.weaponButton.Press();
				Assert.Equal(WeaponID.None, player.heldWeapon);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<HomingMissileWeaponScript>() != null, 1f), "no missile");
				CharacterState hit = null;
				Assert.True(game.RunUntil(() => (hit = race.characterList.FirstOrDefault(c => c.characterLife == CharacterLife.Dead)) != null, 5f), "the missile hit no one");
				Assert.NotEqual(player.characterState, hit);
				Assert.True(game.RunUntil(() => hit.characterLife != CharacterLife.Dead, 6f), "the hit racer did not recover");
			}
		}

		/// <summary>One weapon of each family, as the weapon controller fires it for a racer: it makes its projectile, trap or effect.</summary>
		[Theory]
		[InlineData(WeaponID.Spear, typeof(SpearWeapon))]
		[InlineData(WeaponID.IceMagic, typeof(IceMagicWeapon))]
		[InlineData(WeaponID.LandMine, typeof(MineWeapon))]
		[InlineData(WeaponID.Chainsaw, typeof(ChainsawWeaponScript))]
		[InlineData(WeaponID.Lightning, typeof(LightningWeapon))]
		public void EachFamilysWeaponMakesItsWeapon(WeaponID id, System.Type weaponClass)
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				Engine.errors.Clear();
				WeaponController.instance.UseWeapon(id, race.localPlayerDirector.gameObject);
				Assert.True(game.RunUntil(() => Object.FindObjectsOfType(weaponClass).Length > 0, 1f), "no " + weaponClass.Name);
				Assert.NotNull(GameObject.Find(id + "Manager(Clone)"));
				game.Run(2f);
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void ABotFiresItsWeaponAtItsOwnLevelAndASlowWeaponSlowsInsteadOfDowning()
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				CharacterDirector bot = Bots(race)[0];
				WeaponController.instance.UseWeapon(WeaponID.Goo, bot.gameObject);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<GooWeapon>() != null, 1f), "the bot's goo was not made");
				GooWeapon goo = Object.FindObjectOfType<GooWeapon>();
				Assert.Equal(bot.characterRaceInfo.GetWeaponLevel(WeaponType.Trap), goo.weaponLevel);
				Assert.True(goo.isSlowWeapon);
			}
		}

		/// <summary>
		/// The first bot of a race of driven bots to hold a weapon from an item box while it runs on foot and can be hit (the
		/// bots mount as they fill their bars); the other bots are stilled, so that their weapons leave it be.
		/// </summary>
		static CharacterDirector BotWithWeapon(TestGame game)
		{
			RaceController race = Race(game, true);
			CharacterDirector bot = null;
			System.Func<CharacterDirector, bool> running = b => b.heldWeapon != WeaponID.None && b.characterState.characterLife == CharacterLife.Alive && b.characterState.invincibilityTimer <= 0f;
			Assert.True(game.RunUntil(() => (bot = Bots(race).FirstOrDefault(running)) != null, 10f), "no bot got a weapon");
			TestGame.StillBots(bot);
			return bot;
		}

		[Fact]
		public void ABotFiresTheWeaponOfAnItemBoxAtItsOwnLevel()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector bot = BotWithWeapon(game);
				WeaponID id = bot.heldWeapon;
				// A weapon it fired before (a boost lives on while it lasts) is not this one.
				Weapon[] before = Object.FindObjectsOfType<Weapon>();
				Weapon weapon = null;
				Assert.True(game.RunUntil(() => (weapon = Object.FindObjectsOfType<Weapon>().FirstOrDefault(w => w.ownerViewID == bot.photonView.viewID && !before.Contains(w))) != null, 3f), "the bot did not fire its " + id);
				Assert.Equal(WeaponID.None, bot.heldWeapon);
				Assert.Equal(id, weapon.weaponID);
				Assert.Equal(bot.characterRaceInfo.GetWeaponLevel(WeaponShopModel.instance.GetWeaponInfo(id).weaponType), weapon.weaponLevel);
			}
		}

		[Fact]
		public void ADownedBotKeepsItsWeaponUntilItIsUp()
		{
			using (TestGame game = new TestGame()) {
				CharacterDirector bot = BotWithWeapon(game);
				WeaponID id = bot.heldWeapon;
				bot.characterState.AttackCharacter(bot.transform.position, 3f, ReactionID.RagdollOnly, bot.transform.position);
				Assert.Equal(CharacterLife.Dead, bot.characterState.characterLife);
				game.Run(bot.characterState.deathTimer - 0.1f);
				Assert.Equal(id, bot.heldWeapon);
				Assert.True(game.RunUntil(() => bot.heldWeapon == WeaponID.None, 2f), "the bot did not fire once up");
			}
		}

		[Fact]
		public void TheSpeedBoostSpeedsItsRunnerUpForItsTimeThenBack()
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				CharacterState player = race.localPlayerDirector.characterState;
				WeaponController.instance.UseWeapon(WeaponID.SpeedBoost, player.gameObject);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<SpeedBoostWeapon>() != null, 1f), "no boost");
				game.Run(1f);
				Assert.True(player.velocity.x > player.topSpeed * 2f, "not boosted: " + player.velocity.x);
				game.Run(2.5f);
				Assert.Null(Object.FindObjectOfType<SpeedBoostWeapon>());
				Assert.True(player.velocity.x <= player.topSpeed, "still boosted: " + player.velocity.x);
			}
		}

		/// <summary>The chicken curse hits every racer but its owner, and its chickens stay until they respawn; the flame thrower burns the racer it meets; both recover.</summary>
		[Fact]
		public void AHitRunnerButNotTheOwnerGetsItsWeaponsReactionAndRecovers()
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				CharacterDirector player = race.localPlayerDirector;
				CharacterDirector[] bots = Bots(race);
				WeaponController.instance.UseWeapon(WeaponID.Polymorph, player.gameObject);
				Assert.True(game.RunUntil(() => bots.All(b => b.characterState.characterLife == CharacterLife.Dead), 3f), "not every bot was polymorphed");
				Assert.Equal(CharacterLife.Alive, player.characterState.characterLife);
				game.Run(0.5f);
				Assert.Equal(bots.Length, Object.FindObjectsOfType<PolymorphWeapon>().Count(p => p.weaponVisualsGO.activeSelf));
				Assert.True(game.RunUntil(() => bots.All(b => b.characterState.characterLife == CharacterLife.Alive && b.characterState.velocity.x > 10f), 5f), "the polymorphed did not recover");
				Assert.Empty(Object.FindObjectsOfType<PolymorphWeapon>());

				WeaponController.instance.UseWeapon(WeaponID.FlameThrower, player.gameObject);
				game.Run(0.6f);
				bots[0].transform.position = player.transform.position;
				Assert.True(game.RunUntil(() => bots[0].characterState.characterLife == CharacterLife.Dead, 3f), "not burned");
				Assert.NotNull(Object.FindObjectOfType<BurnedReactionHelper>());
				Assert.Equal(CharacterLife.Alive, player.characterState.characterLife);
				Assert.True(game.RunUntil(() => bots[0].characterState.characterLife == CharacterLife.Alive && bots[0].characterState.velocity.x > 10f, 6f), "the burned did not recover");
			}
		}

		/// <summary>A slow weapon's hit lowers its runner's speed by its amount for its duration; a trip stops it for its time.</summary>
		[Fact]
		public void ASlowedOrTrippedRunnerLosesSpeedForTheWeaponsTimeThenRecovers()
		{
			using (TestGame game = new TestGame()) {
				RaceController race = Race(game);
				CharacterRaceInfo info = Bots(race)[0].characterRaceInfo;
				CharacterState bot = Bots(race)[0].characterState;
				// Far above the track, so the goo itself touches no racer.
				GameObject goo = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Weapons/" + WeaponID.Goo), Vector3.up * 1000f, Quaternion.identity);
				Weapon weapon = goo.GetComponent<Weapon>();
				weapon.Initialize(null, race.localPlayerDirector.photonView.viewID, 1);
				game.Run(1f);
				float top = bot.velocity.x;
				bot.AttackCharacter(weapon);
				game.Run(weapon.slowDuration - 0.3f);
				float factor = bot.CalculateDamageFactor(1, info.GetAcademyLevel(AcademyType.Defense), 0, info.GetRingsStat(RingStatType.Defence));
				Assert.Equal(weapon.slowAmount * factor, bot.speedModifier.TotalBoostAmount, 3);
				// The slowed top speed: the racer's own, divided by one plus the slow.
				Assert.True(bot.velocity.x <= bot.topSpeed / (1f - weapon.slowAmount * factor) + 0.01f && bot.velocity.x < bot.topSpeed, "not slowed: " + bot.velocity.x);
				game.Run(2f);
				Assert.Equal(0f, bot.speedModifier.TotalBoostAmount);
				Assert.True(bot.velocity.x >= top * 0.95f, "did not recover: " + bot.velocity.x);

				bot.SlowCharacter(SlowedReactionID.Trip, bot.transform.position, 1f);
				game.Run(0.8f);
				Assert.True(bot.velocity.x < 1f, "not tripped: " + bot.velocity.x);
				game.Run(2f);
				Assert.True(bot.velocity.x >= top * 0.95f, "did not get up: " + bot.velocity.x);
			}
		}
	}
}
