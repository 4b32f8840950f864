using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Weapons in a race: the weapon button, each family's weapon, the hit racer's reaction, the cooldown (issue #15).</summary>
	public class WeaponRaceTests
	{
		/// <summary>The first level from the map, until its racers run.</summary>
		static RaceController Race(TestGame game)
		{
			game.StartAsNewPlayer();
			game.Press("LevelButton0");
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<LevelSummary>() != null), "no level summary");
			Object.FindObjectOfType<LevelSummary>().yesButton.Press();
			Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.Racing, 15f), "the race did not start");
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
	}
}
