using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The campaign race against bots: map, countdown, race, finish, podium, summary (issue #14).</summary>
	public class RaceTests
	{
		/// <summary>From the map: the first level's button, then Play on its summary; true once the race counts down.</summary>
		static bool PlayFirstLevel(TestGame game)
		{
			game.Press("LevelButton0");
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<LevelSummary>() != null), "no level summary");
			Object.FindObjectOfType<LevelSummary>().yesButton.Press();
			return game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.CountingDown, 10f);
		}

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
				Assert.True(PlayFirstLevel(game), "the race did not count down");
				RaceController race = RaceController.instance;
				Assert.Equal(4, race.characterList.Count);
				Assert.Equal(3, race.characterList.Count(c => c.characterDirector.characterRaceInfo.isBot));
				Assert.Equal(0, StageController.instance.currentSetStageID);
				float startX = race.localPlayerDirector.transform.position.x;

				Assert.True(game.RunUntil(() => race.currentRaceState == RaceState.Racing, 5f), "the countdown did not end");
				game.Run(1f);
				Transform player = race.localPlayerDirector.transform;
				Assert.True(player.position.x > startX + 5f, "the player does not run");
				float groundY = player.position.y;
				HostConsole.Tap(100f, 100f);
				game.Run(0.2f);
				Assert.True(player.position.y > groundY + 1f, "the player does not jump");

				Assert.True(RaceToSummary(game), "no race summary");
				game.Run(3f);
				Assert.All(race.characterList, c => Assert.True(c.hasCrossedFinishLine));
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
				Assert.True(PlayFirstLevel(game));
				Assert.Equal(energy - 1, EnergyController.instance.CurrentEnergy);
				Assert.True(RaceToSummary(game));
				game.Run(3f);

				RaceController race = RaceController.instance;
				foreach (CharacterState c in race.characterList) {
					double time = race.finishTimes[c.photonView.viewID];
					Assert.Equal(1 + race.finishTimes.Values.Count(t => t < time), c.characterFinishPosition);
				}
				int place = race.localPlayerDirector.characterState.characterFinishPosition;
				Assert.Equal(LocalizationModel.instance.GetLocalizedString("POSITION_" + place), EndRaceSummaryPanel.instance.positionText.Text);
				Assert.Equal(place == 1 ? gold + 50 : gold, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(energy - 1, EnergyController.instance.CurrentEnergy);
			}
		}

		[Fact]
		public void OnlyAWinEarnsTheStagePrizeAndEveryStarEarnsXP()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(PlayFirstLevel(game));
				EndRaceSummaryPanel summary = EndRaceSummaryPanel.instance;
				Currency before = PlayerModel.instance.playerCurrency;
				int gold = before.Gold, beans = before.Beans, xp = PlayerModel.instance.currentXP;

				summary.ShowRaceSummaryPanel(1, 3);
				summary.FinalizePosition(1);
				summary.FinalizePosition(1);
				Assert.Equal(gold + 50, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(beans + 25, PlayerModel.instance.playerCurrency.Beans);
				Assert.Equal(xp + 3, PlayerModel.instance.currentXP);

				summary.ShowRaceSummaryPanel(1, 2);
				summary.FinalizePosition(2);
				Assert.Equal(gold + 50, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(xp + 5, PlayerModel.instance.currentXP);
				Assert.Equal("2nd", summary.positionText.Text);
			}
		}

		[Fact]
		public void ContinueReturnsToTheMapWhereNextRaceOpensTheLevelAndRetryRunsTheRaceAgain()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(PlayFirstLevel(game));
				Assert.True(RaceToSummary(game));
				EndRaceSummaryPanel.instance.retryButton.Press();
				Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.CountingDown, 10f), "retry did not race again");
				Assert.Equal(4, RaceController.instance.characterList.Count);

				Assert.True(RaceToSummary(game));
				EndRaceSummaryPanel.instance.continueButton.Press();
				Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.Map, 2f), "continue did not return to the map");
				Assert.Null(StageController.instance.currentStage);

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
				Assert.True(PlayFirstLevel(game));
				RaceController race = RaceController.instance;
				Assert.True(game.RunUntil(() => race.currentRaceState == RaceState.Racing, 5f), "the countdown did not end");
				game.Run(1f);
				Engine.errors.Clear();
				CharacterState player = race.localPlayerDirector.characterState;
				Vector3 at = player.transform.position;
				player.AttackCharacter(new Vector2(at.x, at.y + 1f), 2f, ReactionID.RagdollOnly, new Vector2(at.x - 1f, at.y));
				Assert.Equal(CharacterLife.Dead, player.characterLife);
				Assert.False(race.localPlayerDirector.pointer.renderer.enabled);
				game.Run(0.5f);
				Assert.Equal("1.50s", Object.FindObjectOfType<RespawnTime>().spriteText.Text);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharacterSoul>() != null, 1.5f), "no soul");
				Assert.True(game.RunUntil(() => player.characterLife != CharacterLife.Dead, 2f), "the player was not respawned");
				Assert.True(race.localPlayerDirector.pointer.renderer.enabled);
				Assert.True(RaceToSummary(game));
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void PauseAndQuitLeaveTheRaceForTheMap()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(PlayFirstLevel(game));
				game.Run(5f);
				RaceHUD.instance.pauseButton.button.Press();
				RaceHUD.instance.pauseButton.pausePanel.quitbutton.Press();
				Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.Map, 2f), "quit did not return to the map");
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
				Assert.False(EnergyController.instance.TrySpendEnergy(1));
				Assert.False(PlayFirstLevel(game));
				Assert.Equal(GameState.Map, GameController.currentGameState);
				Assert.Null(GameController.currentRaceSettings);
				Assert.Contains(Object.FindObjectsOfType<AlertPanelScript>(), a => a.description.Text == LocalizationModel.instance.GetLocalizedString("NOT_ENOUGH_ENERGY"));
				Assert.Equal(1, EnergyController.GetEnergyRequired(RaceType.Campaign));
				Assert.Equal(0, EnergyController.GetEnergyRequired(RaceType.StageSinglePlayer));
			}
		}
	}
}
