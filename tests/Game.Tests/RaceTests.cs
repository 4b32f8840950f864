/*
 * Drives a TestGame through the campaign race against bots and checks what the race, the end-race
 * summary, the energy and the server keep. Most tests start a new player and enter the first level
 * with PlayFirstLevel. They then either advance game time with Run and RunUntil until the summary
 * shows, or call the summary panel's ShowRaceSummaryPanel and FinalizePosition directly to set a
 * place and a star count. Calling game.Start again on the same game makes the player sync anew, so
 * values that survive it are the ones the server stored. State is shared through singletons such
 * as RaceController.instance, PlayerModel.instance and EndRaceSummaryPanel.instance.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The campaign race against bots: map, countdown, race, finish, podium, summary.</summary>
	public class RaceTests
	{
		/// <summary>
		/// Advances game time until the summary panel is active, with a limit of 30 passed to
		/// RunUntil, and returns whether it got there so each caller can assert with its own
		/// message.
		/// </summary>
		static bool RaceToSummary(TestGame game)
		{
			return game.RunUntil(() => EndRaceSummaryPanel.instance.gameObject.activeSelf, 30f);
		}

		[Fact]
		public void APickedLevelRacesThePlayerAndThreeBotsOverTheFinishLineOntoThePodium()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.Equal(GameState.Map, GameController.currentGameState);
				Assert.True(game.PlayFirstLevel(), "the race did not count down");
				RaceController race = RaceController.instance;
				Assert.Equal(4, race.characterList.Count);
				// Four characters with three bots means the local player plus exactly three bots.
				Assert.Equal(3, race.characterList.Count(c => c.characterDirector.characterRaceInfo.isBot));
				Assert.Equal(0, StageController.instance.currentSetStageID);
				// Taken while still counting down, so the run check measures the whole first
				// second of racing.
				float startX = race.localPlayerDirector.transform.position.x;

				Assert.True(game.RunUntil(() => race.currentRaceState == RaceState.Racing, 5f), "the countdown did not end");
				game.Run(1f);
				Transform player = race.localPlayerDirector.transform;
				Assert.True(player.position.x > startX + 5f, "the player does not run");
				float groundY = player.position.y;
				// The test expects a screen tap to make the player jump; a rise of more than 1
				// within 0.2 of game time proves it.
				HostConsole.Tap(100f, 100f);
				game.Run(0.2f);
				Assert.True(player.position.y > groundY + 1f, "the player does not jump");

				Assert.True(RaceToSummary(game), "no race summary");
				// Extra time after the summary opens, so the bots still running can cross the line
				// before every character is checked.
				game.Run(3f);
				Assert.All(race.characterList, c => Assert.True(c.hasCrossedFinishLine));
				// Sorting the places checks that they are 1 to 4 with each used once, not which
				// character got which.
				Assert.Equal(new[] { 1, 2, 3, 4 }, race.characterList.Select(c => c.characterFinishPosition).OrderBy(p => p));
			}
		}

		[Fact]
		public void ThePodiumAndTheSummaryFollowTheFinishTimesAndTheRaceSpendsOneEnergy()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				int energy = EnergyController.instance.CurrentEnergy;
				int gold = PlayerModel.instance.playerCurrency.Gold;
				Assert.True(game.PlayFirstLevel());
				// Energy goes when the race starts; the same value checked after the summary shows
				// that finishing spends no more.
				Assert.Equal(energy - 1, EnergyController.instance.CurrentEnergy);
				Assert.True(RaceToSummary(game));
				game.Run(3f);

				RaceController race = RaceController.instance;
				foreach (CharacterState c in race.characterList) {
					double time = race.finishTimes[c.photonView.viewID];
					// A place is one more than the number of strictly earlier finish times; with
					// times 10, 12, 11 and 15 the character at 12 has two faster and is 3rd.
					Assert.Equal(1 + race.finishTimes.Values.Count(t => t < time), c.characterFinishPosition);
				}
				int place = race.localPlayerDirector.characterState.characterFinishPosition;
				Assert.Equal(LocalizationModel.instance.GetLocalizedString("POSITION_" + place), EndRaceSummaryPanel.instance.positionText.Text);
				// Only a 1st place adds the stage's 50 gold.
				Assert.Equal(place == 1 ? gold + 50 : gold, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(energy - 1, EnergyController.instance.CurrentEnergy);
			}
		}

		[Fact]
		public void OnlyAWinEarnsTheStagePrizeAndEveryStarEarnsXP()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				EndRaceSummaryPanel summary = EndRaceSummaryPanel.instance;
				Currency before = PlayerModel.instance.playerCurrency;
				int gold = before.Gold, beans = before.Beans, xp = PlayerModel.instance.currentXP;

				summary.ShowRaceSummaryPanel(1, 3);
				// FinalizePosition is called twice for the same race; gold, beans and XP rising
				// only once (+50, +25, +3 for three stars) shows that a second call gives nothing.
				summary.FinalizePosition(1);
				summary.FinalizePosition(1);
				Assert.Equal(gold + 50, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(beans + 25, PlayerModel.instance.playerCurrency.Beans);
				Assert.Equal(xp + 3, PlayerModel.instance.currentXP);

				summary.ShowRaceSummaryPanel(1, 2);
				// A 2nd place with two stars adds no gold but two more XP, 3 + 2 = 5 in all.
				summary.FinalizePosition(2);
				Assert.Equal(gold + 50, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(xp + 5, PlayerModel.instance.currentXP);
				Assert.Equal("2nd", summary.positionText.Text);
			}
		}

		/// <summary>The summary of the race running finishing in that place (with those stars), once the server kept it.</summary>
		internal static void Finish(TestGame game, int iPlace, int iStars)
		{
			EndRaceSummaryPanel summary = EndRaceSummaryPanel.instance;
			// The panel is shown with the given place and stars, then FinalizePosition sets the
			// place; the wait on the points text holds the caller until the result has come back.
			summary.ShowRaceSummaryPanel(iPlace, iStars);
			summary.FinalizePosition(iPlace);
			Assert.True(game.RunUntil(() => summary.pointsText.Text != ""), "the result was not kept");
		}

		/// <summary>Whether the map opens the summary of that stage (a stage past the current one stays shut).</summary>
		static bool Opens(TestGame game, int iStage)
		{
			Map.instance.OpenLevelSummary(iStage);
			game.Run(0.5f);
			// Matching on a space before the number keeps stage 1 from matching a title that ends
			// in 11.
			return Object.FindObjectsOfType<LevelSummary>().Any(l => l.title.Text.EndsWith(" " + iStage));
		}

		[Fact]
		public void TheServerKeepsARacesLeaguePointsPrizeXPAndEnergyParts()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				Assert.True(RaceToSummary(game));
				Assert.True(game.RunUntil(() => EndRaceSummaryPanel.instance.pointsText.Text != ""), "the result was not kept");
				int place = RaceController.instance.localPlayerDirector.characterState.characterFinishPosition;
				// StageRewards: the first stage gives 4, 3, 2 and 1 points to 1st to 4th; the server gives 50, 40, 30, 20 parts.
				int points = new[] { 4, 3, 2, 1 }[place - 1];
				Assert.Equal("+" + points, EndRaceSummaryPanel.instance.pointsText.Text);
				Assert.Equal(points, PlayerModel.instance.leaguePoints);
				// Parts expected are 60 - 10 * place: 50 for 1st down to 20 for 4th.
				Assert.True(game.RunUntil(() => EnergyController.instance.energyPackParts == 60 - 10 * place, 10f), "the energy pack box did not fill");
				int gold = PlayerModel.instance.playerCurrency.Gold, xp = PlayerModel.instance.currentXP;

				// A second start on the same save; equal league points, gold, XP and parts
				// afterwards show the server kept them.
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced && EnergyController.instance != null), "no second start");
				game.Run(1f);
				Assert.Equal(points, PlayerModel.instance.leaguePoints);
				Assert.Equal(gold, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(xp, PlayerModel.instance.currentXP);
				Assert.Equal(60 - 10 * place, EnergyController.instance.energyPackParts);
			}
		}

		[Fact]
		public void EachPlaceEarnsTheStagesPointsAndTenPointsOpenTheNextStage()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				// Two 1st places give 4 + 4 = 8 points.
				Finish(game, 1, 1);
				Finish(game, 1, 2);
				Assert.Equal(8, PlayerModel.instance.leaguePoints);
				Finish(game, 4, 3);
				Assert.Equal("+1", EndRaceSummaryPanel.instance.pointsText.Text);
				Assert.Equal(9, PlayerModel.instance.leaguePoints);
				// A 4th place adds 1, making 9, which is still short of 10, so stage 1 stays shut.
				Assert.False(Opens(game, 1));
				// A 2nd place adds 3, making 12, which reaches 10 and opens stage 1.
				Finish(game, 2, 4);
				Assert.Equal(12, PlayerModel.instance.leaguePoints);
				Assert.True(Opens(game, 1), "the next stage did not open");
			}
		}

		[Fact]
		public void TheStarChestAndTheEnergyPackBarRollOverWhenTheyFill()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				StarsRewardBoxScript stars = EndRaceSummaryPanel.instance.starsRewardBox;
				// The campaign's chest takes 2500 stars: 3 are left toward the next, and a 1st place's chest holds a red gem.
				Finish(game, 1, 2503);
				Assert.True(game.RunUntil(() => stars.treasureChestPanel.panel.activeSelf, 10f), "the chest did not open");
				Assert.Equal("Red Gem Lv.1", stars.treasureChestPanel.rewardText.Text);
				Assert.Equal("003/2500", stars.barText.Text);
				Assert.Equal(1, RingShopModel.instance.GetPlayerGems()[new Gem(1, GemColor.Red)]);
				// Closing the chest lets the summary go on to the energy pack box, which fills to
				// the 50 parts of a 1st place.
				Assert.True(stars.treasureChestPanel.closeButton.Press());
				Assert.True(game.RunUntil(() => EnergyController.instance.energyPackParts == 50, 5f));
				// A second 1st place's 50 parts fill the bar of 100: a pack, and none left.
				Finish(game, 1, 1);
				Assert.True(game.RunUntil(() => EnergyController.instance.energyPack == 1, 5f), "no energy pack");
				Assert.True(game.RunUntil(() => EnergyController.instance.energyPackParts == 0, 5f));
			}
		}

		[Fact]
		public void ContinueReturnsToTheMapWhereNextRaceOpensTheLevelAndRetryRunsTheRaceAgainOrWithoutEnergyKeepsTheSummary()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				Assert.True(RaceToSummary(game));
				EndRaceSummaryPanel.instance.retryButton.Press();
				// Retry goes back to the countdown with all four characters again.
				Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.CountingDown, 10f), "retry did not race again");
				Assert.Equal(4, RaceController.instance.characterList.Count);

				Assert.True(RaceToSummary(game));
				// Spending every unit of energy makes the next retry be refused, and the summary
				// must stay up.
				Assert.True(EnergyController.instance.TrySpendEnergy(EnergyController.instance.CurrentEnergy));
				EndRaceSummaryPanel.instance.retryButton.Press();
				game.Run(0.5f);
				Assert.True(EndRaceSummaryPanel.instance.gameObject.activeSelf, "a refused retry hid the summary");
				EndRaceSummaryPanel.instance.continueButton.Press();
				Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.Map, 2f), "continue did not return to the map");
				Assert.Null(StageController.instance.currentStage);
				// Neither reward box may stay visible once the summary is left for the map.
				Assert.False(EndRaceSummaryPanel.instance.starsRewardBox.gameObject.activeInHierarchy || EndRaceSummaryPanel.instance.energyPackRewardBox.gameObject.activeInHierarchy, "the reward boxes stay after the summary");

				Object.FindObjectOfType<NextRaceButton>().button.Press();
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<LevelSummary>() != null, 2f), "next race did not open the level");
			}
		}

		/// <summary>Downed as by a hazard or a weapon: the pointer hides, the respawn time shows, the soul flies back, the player races on.</summary>
		[Fact]
		public void ADownedPlayerShowsItsRespawnTimeAndItsSoulAndRacesOn()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				RaceController race = RaceController.instance;
				Assert.True(game.RunUntil(() => race.currentRaceState == RaceState.Racing, 5f), "the countdown did not end");
				game.Run(1f);
				// Cleared here so only errors raised from the downing onward fail the check at the
				// end.
				Engine.errors.Clear();
				CharacterState player = race.localPlayerDirector.characterState;
				Vector3 at = player.transform.position;
				// The player is struck at a point one unit above itself with the RagdollOnly
				// reaction, which downs it at once.
				player.AttackCharacter(new Vector2(at.x, at.y + 1f), 2f, ReactionID.RagdollOnly, new Vector2(at.x - 1f, at.y));
				Assert.Equal(CharacterLife.Dead, player.characterLife);
				Assert.False(race.localPlayerDirector.pointer.renderer.enabled);
				game.Run(0.5f);
				// Half a second after the downing, the respawn counter reads 1.50s.
				Assert.Equal("1.50s", Object.FindObjectOfType<RespawnTime>().spriteText.Text);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharacterSoul>() != null, 1.5f), "no soul");
				Assert.True(game.RunUntil(() => player.characterLife != CharacterLife.Dead, 2f), "the player was not respawned");
				Assert.True(race.localPlayerDirector.pointer.renderer.enabled);
				Assert.True(RaceToSummary(game));
				// No engine error may be raised from the downing through the respawn to the end of
				// the race.
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void PauseAndQuitLeaveTheRaceForTheMap()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel());
				game.Run(5f);
				RaceHUD.instance.pauseButton.button.Press();
				RaceHUD.instance.pauseButton.pausePanel.quitbutton.Press();
				Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.Map, 2f), "quit did not return to the map");
				// Quitting clears the characters, the current stage and the race settings, and the
				// game returns to the map.
				Assert.Empty(RaceController.instance.characterList);
				Assert.Null(StageController.instance.currentStage);
				Assert.Null(GameController.currentRaceSettings);
			}
		}

		[Fact]
		public void ARaceWithoutEnoughEnergyIsRefused()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(EnergyController.instance.TrySpendEnergy(EnergyController.instance.CurrentEnergy));
				// With all energy spent, even one more unit is refused.
				Assert.False(EnergyController.instance.TrySpendEnergy(1));
				// PlayFirstLevel returns false, the game stays on the map, no race settings are
				// made, and the NOT_ENOUGH_ENERGY alert shows.
				Assert.False(game.PlayFirstLevel());
				Assert.Equal(GameState.Map, GameController.currentGameState);
				Assert.Null(GameController.currentRaceSettings);
				Assert.Contains(Object.FindObjectsOfType<AlertPanelScript>(), a => a.description.Text == LocalizationModel.instance.GetLocalizedString("NOT_ENOUGH_ENERGY"));
				// A campaign race needs 1 energy, while a single-player stage race needs none.
				Assert.Equal(1, EnergyController.GetEnergyRequired(RaceType.Campaign));
				Assert.Equal(0, EnergyController.GetEnergyRequired(RaceType.StageSinglePlayer));
			}
		}
	}
}
