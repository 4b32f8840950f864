/*
 * Races a new player on campaign stages 2, 3 and 4 and checks what the player's racer meets. It
 * checks which hazards hit it, in what order, at what x, with what timing, and where it respawns.
 * Race waits for the countdown before it attaches a Watch, so the watch sees every hazard. Watch
 * records each death, slow and respawn raised by the player's racer, and Finish runs the game
 * until the player crosses the finish line. The last tests cover scenery instead: lava-quake
 * rocks, movers tied to a shared start time, and the parallax of the background layer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Stage hazards and scenery, met by the player's racer in a race from the start.</summary>
	public class HazardTests
	{
		/// <summary>What befell the player's racer: its reaction or "Respawn", and where.</summary>
		class Watch
		{
			/// <summary>
			/// Events are kept in the order they were raised. Death and slow events store the
			/// reason's ToString, and respawns store "Respawn", each with the racer's x at that
			/// moment.
			/// </summary>
			public readonly List<(string what, float x)> events = new List<(string, float)>();
			public readonly CharacterDirector player;

			public Watch(CharacterDirector iPlayer)
			{
				player = iPlayer;
				player.characterDeathDelegate += (c, r, t) => events.Add((r.ToString(), c.transform.position.x));
				player.characterSlowedDelegate += (c, r, t) => events.Add((r.ToString(), c.transform.position.x));
				player.characterRespawnDelegate += c => events.Add(("Respawn", c.transform.position.x));
			}

			/// <summary>
			/// Gives the x of the first event with that name. First throws when no such event was
			/// recorded, and that fails the test.
			/// </summary>
			public float At(string what) { return events.First(e => e.what == what).x; }
		}

		/// <summary>A new player's race on a stage, from the level summary's single-player start; the bots only run.</summary>
		static Watch Race(TestGame game, int stage)
		{
			game.StartAsNewPlayer();
			GameController.instance.PlayCampaign(stage, true);
			// Waits up to 10 s of game time for the countdown, so the watch is attached before the
			// racer can reach any hazard.
			Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.CountingDown, 10f), "the race did not count down");
			TestGame.StillBots();
			return new Watch(RaceController.instance.localPlayerDirector);
		}

		static void Finish(TestGame game, Watch watch)
		{
			Assert.True(game.RunUntil(() => watch.player.characterState.hasCrossedFinishLine, 40f), "the player did not race on to the finish");
		}

		/// <summary>
		/// Gives the x of whichever object of type T FindObjectOfType returns. The range checks
		/// rely on the stage having one such hazard.
		/// </summary>
		static float X<T>() where T : Component { return Object.FindObjectOfType<T>().transform.position.x; }

		[Fact]
		public void AMeadowRaceTripsSpikesBurnsAndDropsThePlayerWhoRacesOnToTheFinish()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 4);
				Finish(game, watch);
				// On stage 4 the order is: the trip, then three deaths, each followed by a
				// respawn.
				Assert.Equal(new[] { "Trip", "InheritVelocity", "Respawn", "Burn", "Respawn", "FallHole", "Respawn" }, watch.events.Select(e => e.what));
				// Each hit must land within the 2 units before the hazard's own x, as the racer
				// runs into it from the left.
				Assert.InRange(watch.At("Trip"), X<AnimatedSlowHazard>() - 2f, X<AnimatedSlowHazard>());
				Assert.InRange(watch.At("InheritVelocity"), X<DarkSpikeHazard>() - 2f, X<DarkSpikeHazard>());
				Assert.InRange(watch.At("FallHole"), X<FallHazard>() - 2f, X<FallHazard>());
				// Each respawn is at the hazard's respawn place, past it.
				Assert.Equal(new[] { X<DarkSpikeHazard>() + 4f, X<DarkFireHazard>() + 4f, X<FallHazard>() + 4f },
					watch.events.Where(e => e.what == "Respawn").Select(e => Mathf.Round(e.x)));
			}
		}

		[Fact]
		public void ATripSlowsThePlayerForASecondWithoutKillingItAndItsFramesCycleNearTheCamera()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 4);
				AnimatedSlowHazard hazard = Object.FindObjectOfType<AnimatedSlowHazard>();
				tk2dSprite sprite = hazard.GetComponent<tk2dSprite>();
				// The first event on stage 4 is the trip, as the meadow test's order shows. The
				// trip slows the racer, and the next line checks that it does not kill it.
				Assert.True(game.RunUntil(() => watch.events.Count > 0, 20f));
				Assert.Equal(CharacterLife.Alive, watch.player.characterState.characterLife);
				Assert.Contains(sprite.spriteName, hazard.images);
				string frame = sprite.spriteName;
				// Running one playSpeed period must move the sprite to another frame name.
				game.Run(hazard.playSpeed);
				Assert.NotEqual(frame, sprite.spriteName);
				CharacterState state = watch.player.characterState;
				// Within 1 s of the trip the racer nearly stops. After 0.8 s more it must be above
				// 2 again, so the slow lasts about a second.
				Assert.True(game.RunUntil(() => state.velocity.x < 0.1f, 1f), "the trip did not stop the player");
				game.Run(0.8f);
				Assert.True(state.velocity.x > 2f, "the player did not race on after the trip");
			}
		}

		[Fact]
		public void TheDarkFireBurnsThreeTenthsOfASecondAfterItIsTouched()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 4);
				DarkFireHazard fire = Object.FindObjectOfType<DarkFireHazard>();
				// The DelayAttackScript that appears on the player marks the touch. Time.time on
				// that frame is the start of the delay.
				Assert.True(game.RunUntil(() => watch.player.GetComponent<DelayAttackScript>() != null, 30f), "the fire was not touched");
				float touched = Time.time;
				Assert.True(game.RunUntil(() => watch.events.Any(e => e.what == "Burn"), 1f));
				// The burn must follow the touch by 0.25 to 0.4 s, which brackets the 0.3 s delay
				// at frame steps.
				Assert.InRange(Time.time - touched, 0.25f, 0.4f);
				Assert.Equal(1.2f, fire.respawnTime);
			}
		}

		[Fact]
		public void AFallRespawnsThePlayerAtTheHolesRespawnPlaceAfterItsTimeEvenWhenJustRespawned()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 4);
				// On stage 4 the second respawn follows the fire, so the racer is still invincible
				// from it when it is moved to the hole.
				Assert.True(game.RunUntil(() => watch.events.Count(e => e.what == "Respawn") == 2, 30f));
				// Still invincible from the fire, the player is put at the hole, in the air as in a jump.
				FallHazard hole = Object.FindObjectOfType<FallHazard>();
				// Putting the racer 2 units before the hole and 1 unit up makes it come down into
				// the hole within the next frames.
				watch.player.transform.position = hole.transform.position + new Vector3(-2f, 1f, 0f);
				Assert.True(game.RunUntil(() => watch.events.Last().what == "FallHole", 1f), "an invincible racer does not fall");
				float fell = Time.time;
				Assert.True(game.RunUntil(() => watch.events.Last().what == "Respawn", 3f));
				// Compared to one decimal, so the fall-to-respawn time must round to 1.5 s.
				Assert.Equal(1.5f, Time.time - fell, 1);
				// Precision 0 compares whole units of x.
				Assert.Equal(hole.respawnPosition.position.x, watch.player.transform.position.x, 0);
				// Brought down from the air, a frame's step past the respawn place puts it a little into the ground: it stands on it and races on.
				game.Run(0.5f);
				// After 0.5 s the racer must stand at the respawn place's height to three
				// decimals.
				Assert.Equal(hole.respawnPosition.position.y, watch.player.transform.position.y, 3);
				Assert.True(watch.player.transform.position.x > hole.respawnPosition.position.x + 2f, "the player did not race on");
			}
		}

		[Fact]
		public void TheDesertElectrocutesThenClampsAndSpikesThePlayerWhoseBladesMoveInTurn()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 2);
				DesertSpikeHazard spikes = Object.FindObjectOfType<DesertSpikeHazard>();
				// The two blades start mirrored, the second at minus the first's height.
				float first = spikes.blades[0].transform.localPosition.y, second = spikes.blades[1].transform.localPosition.y;
				Assert.Equal(-first, second);
				game.Run(0.1f);
				// The blades stay mirrored while moving, and the first has moved from where it
				// started.
				Assert.Equal(-spikes.blades[0].transform.localPosition.y, spikes.blades[1].transform.localPosition.y, 3);
				Assert.NotEqual(first, spikes.blades[0].transform.localPosition.y);
				Finish(game, watch);
				Assert.Equal(new[] { "Electrocuted", "InheritVelocity", "Respawn", "InheritVelocity", "Respawn", "ExplodeAwayFrom", "Respawn" }, watch.events.Select(e => e.what));
				// Events 1, 3 and 5 are the clamp, spike and AnimatedHazard hits, in the order
				// asserted just above.
				Assert.InRange(watch.events[1].x, X<DesertClampHazard>() - 2f, X<DesertClampHazard>());
				Assert.InRange(watch.events[3].x, X<DesertSpikeHazard>() - 2f, X<DesertSpikeHazard>());
				Assert.InRange(watch.events[5].x, X<AnimatedHazard>() - 2f, X<AnimatedHazard>());
			}
		}

		[Fact]
		public void TheDarkWorldsBallAndSpinnerKnockThePlayerOutAndTheSpinnerTurnsWithTheNetworkClock()
		{
			using (TestGame game = new TestGame()) {
				Watch watch = Race(game, 3);
				DarkSpinnerHazard spinner = Object.FindObjectOfType<DarkSpinnerHazard>();
				game.Run(0.1f);
				// The expected angle is network time times spinSpeed, wrapped into 0–360. For
				// example, time 100.5 at speed 90 gives 9045, which is 45 degrees. It is compared
				// in whole degrees.
				float expected = (float)((PhotonNetwork.time * spinner.spinSpeed) % 360.0);
				Assert.Equal(expected, spinner.transform.localEulerAngles.z, 0);
				Finish(game, watch);
				Assert.Equal(new[] { "InheritVelocity", "Respawn", "InheritVelocity", "Respawn" }, watch.events.Select(e => e.what));
				Assert.InRange(watch.events[0].x, X<DarkBallHazard>() - 2f, X<DarkBallHazard>());
				// The spinner's turned box reaches up to 1 + 1.41 before its centre, as the race's start time turns it.
				Assert.InRange(watch.events[2].x, X<DarkSpinnerHazard>() - 3f, X<DarkSpinnerHazard>());
				Assert.Equal(1.6f, spinner.respawnTime);
			}
		}

		[Fact]
		public void TheLavaQuakeDropsItsRocksBehindTheTrackAndTheyAreGoneAfterAWhile()
		{
			using (TestGame game = new TestGame()) {
				Race(game, 3);
				LavaQuakeScript quake = Object.FindObjectOfType<LavaQuakeScript>();
				// The first rocks must appear within quakeDelayMax, with 0.1 s of margin.
				Assert.True(game.RunUntil(() => quake.transform.childCount > 0, quake.quakeDelayMax + 0.1f), "no quake");
				Assert.Equal(quake.numOfRocks, quake.transform.childCount);
				Transform rock = quake.transform.GetChild(0);
				// Rocks are placed 15.25 units further in z than the quake object, which puts them
				// behind the track.
				Assert.Equal(quake.transform.position.z + 15.25f, rock.position.z, 2);
				float y = rock.position.y;
				game.Run(0.5f);
				Assert.True(rock.position.y < y, "the rock does not fall");
				game.Run(2.6f);
				// Unity's == reports a destroyed object as null, so this checks that the rock was
				// removed within about 3.1 s.
				Assert.True(rock == null, "the rock stays");
			}
		}

		[Fact]
		public void MovingSceneryStartsOnTheRaceClockThatEveryRacerSharesAndStopsListeningWithItsStage()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// Loaded before the countdown, as each racer of a room loads it, the stage's movers wait for the start time.
				StageController.instance.LoadSetStage(4);
				// The stage is loaded without a race, so the movers' positions before any start
				// time can be read.
				game.Run(0.1f);
				Transform platform = Object.FindObjectOfType<MoveLinearScript>().transform, floater = Object.FindObjectOfType<MoveSineScript>().transform;
				Transform bat = Object.FindObjectOfType<MoveBatScript>().transform;
				Vector3 platformAt = platform.localPosition, floaterAt = floater.localPosition, batAt = bat.localPosition;
				// Each of the three movers has subscribed once to the stage's sync delegate.
				Assert.Equal(3, StageController.instance.syncStageObjectsDelegate.GetInvocationList().Length);
				// The start is set 0.5 s ahead, so after 0.4 s the movers must still be where they
				// were loaded.
				double start = PhotonNetwork.time + 0.5;
				StageController.instance.SyncCurrentStage(start);
				game.Run(0.4f);
				Assert.Equal(platformAt, platform.localPosition);
				Assert.Equal(batAt, bat.localPosition);
				Assert.True(game.RunUntil(() => PhotonNetwork.time >= start + 0.75, 1f));
				// A quarter of the floater's 3 s swing and of the platform's 2 s leg: each is where the time since the start puts it.
				Assert.Equal(floaterAt.y + 2f, floater.localPosition.y, 0);
				// The platform covers 6 units per 2 s leg, so 0.75 s in it is 6 × 0.75 / 2 = 2.25
				// units along. The bat's 8 units give 3.
				Assert.Equal(platformAt.x + 6f * 0.75f / 2f, platform.localPosition.x, 0);
				Assert.Equal(batAt.x + 8f * 0.75f / 2f, bat.localPosition.x, 0);

				StageController.instance.DestroyCurrentStage();
				game.Run(0.1f);
				// When the stage is destroyed, every mover unsubscribes, which leaves the delegate
				// null.
				Assert.Null(StageController.instance.syncStageObjectsDelegate);
			}
		}

		[Fact]
		public void TheBackgroundLayerSpansTheStageAndScrollsAtHalfTheCamerasPace()
		{
			using (TestGame game = new TestGame()) {
				Race(game, 4);
				BackgroundLayerScript layer = Object.FindObjectOfType<BackgroundLayerScript>();
				Transform last = layer.transform.GetChild(layer.transform.childCount - 1);
				// The last image's right edge (its centre plus half its width) must reach at least
				// the stage's length.
				Assert.True(last.localPosition.x + last.GetComponent<BackgroundImageScript>().GetWidth() / 2f >= StageController.instance.currentStage.GetLength());
				Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.Racing, 5f));
				Transform image = layer.transform.GetChild(0), camera = Camera.main.transform;
				float imageX = image.position.x, cameraX = camera.position.x;
				game.Run(2f);
				Assert.True(camera.position.x > cameraX + 10f, "the camera did not follow the race");
				// The image must move half the camera's distance, to one decimal. For example, a
				// 20-unit camera move gives a 10-unit image move.
				Assert.Equal((camera.position.x - cameraX) * 0.5f, image.position.x - imageX, 1);
			}
		}
	}
}
