using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Multiplayer races, thief races and the league.</summary>
	public class MultiplayerTests
	{
		/// <summary>A new player whose server record holds these thieves (the server stand-in's setting), on the map.</summary>
		static TestGame StartWithThieves(string thieves)
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_THIEVES", thieves);
			TestGame game;
			try { game = new TestGame(); } finally { Environment.SetEnvironmentVariable("GAME_SERVER_THIEVES", null); }
			game.StartAsNewPlayer();
			ToMap(game);
			return game;
		}

		/// <summary>To the level map through the HUD's map button, unless the game is on it already.</summary>
		static void ToMap(TestGame game)
		{
			if (GameController.currentGameState == GameState.Town) game.Press("mapButton");
			Assert.Equal(GameState.Map, GameController.currentGameState);
		}

		/// <summary>The lobby shows the player, then the room adds its bots and the race starts with all four.</summary>
		static void WaitInTheLobbyAndRace(TestGame game)
		{
			Assert.True(game.RunUntil(() => PhotonNetwork.inRoom && Lobby.instance.allLobbyCharacters.Count == 1 && Lobby.instance.gameObject.activeSelf), "no lobby");
			Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.MultiPlayerRace), "the race did not start");
			Assert.Equal(4, RaceController.instance.characterList.Count);
			Assert.Equal(3, RaceController.instance.allCharacterRaceInfo.FindAll(info => info.isBot).Count);
			Assert.False(PhotonNetwork.room.open);
			Assert.False(Lobby.instance.gameObject.activeSelf);
		}

		[Fact]
		public void APublicRaceConnectsWaitsInTheLobbyAndRacesWithTheRoomsBots()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				ToMap(game);
				game.Press("publicRaceButton");
				WaitInTheLobbyAndRace(game);
				Assert.Equal(GameController.currentRaceSettings.type, RaceType.League);
			}
		}

		[Fact]
		public void AFriendlyMatchOpensThePlayersOwnRoomAndRacesTheSameWay()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				ToMap(game);
				game.Press("friendlyMatchButton");
				WaitInTheLobbyAndRace(game);
				Assert.Equal("friend_" + PlayerModel.instance.loginName, PhotonNetwork.room.name);
			}
		}

		[Fact]
		public void RetryAfterAPublicRaceJoinsARoomOnceBackOnTheMasterServer()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				ToMap(game);
				game.Press("publicRaceButton");
				WaitInTheLobbyAndRace(game);
				Assert.True(game.RunUntil(() => EndRaceSummaryPanel.instance.gameObject.activeSelf, 40f), "no race summary");
				StringWriter log = new StringWriter();
				TextWriter console = Console.Out;
				Console.SetOut(log);
				try {
					EndRaceSummaryPanel.instance.retryButton.Press();
					WaitInTheLobbyAndRace(game);
				} finally {
					Console.SetOut(console);
				}
				Assert.DoesNotContain("JoinRandomRoom failed", log.ToString());
				Assert.DoesNotContain("Connect was called while already connected", log.ToString());
			}
		}

		/// <summary>Taps the thief's marker on its stage and plays its race, past the countdown.</summary>
		static void PlayTheThiefRace(TestGame game)
		{
			game.Press("markerButton");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ThiefPanelScript>() != null), "no thief panel");
			Assert.True(UnityEngine.Object.FindObjectOfType<ThiefPanelScript>().yesButton.Press());
			Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.Racing), "the thief race did not start");
		}

		/// <summary>The racer crosses the finish line (the finish line's own call), after a thief when iLose.</summary>
		static ThiefEndRacePanelScript Finish(TestGame game, bool iLose)
		{
			RaceController race = RaceController.instance;
			if (iLose) race.CrossFinishLine(race.characterList.Find(c => c.photonView != race.localPlayerDirector.photonView).photonView);
			race.CrossFinishLine(race.localPlayerDirector.photonView);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ThiefEndRacePanelScript>() != null), "no end panel");
			game.Run(0.5f);
			return UnityEngine.Object.FindObjectOfType<ThiefEndRacePanelScript>();
		}

		[Fact]
		public void AThiefShowsOnTheMapAndBeatingItGivesItsGoldAndBeansAndRemovesIt()
		{
			using (TestGame game = StartWithThieves("1:500:200")) {
				Assert.True(Map.instance.mapButtons[1].isThiefStage);
				game.Press("yesButton");
				Currency before = PlayerModel.instance.playerCurrency;
				PlayTheThiefRace(game);
				ThiefEndRacePanelScript panel = Finish(game, false);
				Assert.Equal(before.Gold + 500, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(before.Beans + 200, PlayerModel.instance.playerCurrency.Beans);
				Assert.True(panel.noButton.Press());
				Assert.True(game.RunUntil(() => GameController.currentGameState == GameState.Map));
				Assert.Empty(ThiefModel.allThieves);
				Assert.False(Map.instance.mapButtons[1].isThiefStage);
				// The server keeps the reward: a second start with the same save has it.
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced), "no second start");
				Assert.Equal(before.Gold + 500, PlayerModel.instance.playerCurrency.Gold);
				Assert.Equal(before.Beans + 200, PlayerModel.instance.playerCurrency.Beans);
			}
		}

		[Fact]
		public void LosingToAThiefOffersARetryForDiamondsRefusedWithoutThem()
		{
			// 100000 gold and beans: (125 + 125) diamonds times the retry multiplier 0.25, 62; a new player has 100.
			using (TestGame game = StartWithThieves("2:100000:100000")) {
				game.Press("yesButton");
				PlayTheThiefRace(game);
				ThiefEndRacePanelScript panel = Finish(game, true);
				Assert.Equal("62", panel.diamondText.Text);
				Assert.True(panel.yesButton.Press());
				Assert.Equal(38, PlayerModel.instance.playerCurrency.Diamonds);
				Assert.True(game.RunUntil(() => RaceController.instance.currentRaceState == RaceState.Racing), "the retry did not start");

				panel = Finish(game, true);
				Assert.True(panel.yesButton.Press());
				game.Run(0.5f);
				Assert.Equal(38, PlayerModel.instance.playerCurrency.Diamonds);
				Assert.Equal(RaceState.PostRace, RaceController.instance.currentRaceState);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<ThiefEndRacePanelScript>());
			}
		}

		[Fact]
		public void ALeagueRaceEarnsThePointsOfThePlayersLeagueForThePlace()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				ToMap(game);
				game.Press("publicRaceButton");
				WaitInTheLobbyAndRace(game);
				EndRaceSummaryPanel summary = EndRaceSummaryPanel.instance;
				Assert.True(game.RunUntil(() => summary.gameObject.activeSelf && summary.pointsText.Text != "", 40f), "the result was not kept");
				// Below the leagues a player earns the first league's (Bronze1) points: 20, 10, 0 and -10 for 1st to 4th,
				// and never has fewer than none.
				int place = RaceController.instance.localPlayerDirector.characterState.characterFinishPosition;
				int points = Math.Max(new[] { 20, 10, 0, -10 }[place - 1], 0);
				Assert.Equal(points, PlayerModel.instance.leaguePoints);
				RaceTests.Finish(game, 1, 1);
				Assert.Equal(points + 20, PlayerModel.instance.leaguePoints);
				RaceTests.Finish(game, 4, 2);
				Assert.Equal("-10", summary.pointsText.Text);
				Assert.Equal(points + 10, PlayerModel.instance.leaguePoints);
			}
		}

		[Fact]
		public void TheLeagueShowsThePlayersRankAndTheLegendaryLeaderboard()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				LeagueModel league = LeagueModel.instance;
				// The only player on this server is first on the leaderboard, and below 1500 points in no league yet.
				Assert.Equal(1, PlayerModel.instance.rank);
				Assert.Equal("League", league.GetFancyStringFromLeagueRank(PlayerModel.instance.leagueRank));
				Assert.Equal("Master League", league.GetFancyStringFromLeagueRank(LeagueRank.Master));

				// The legendary league starts at the points of the top player of the leaderboard.
				league.SetLegendaryTopPlayerPoint();
				Assert.True(game.RunUntil(() => league.allLeagueInfo[LeagueRank.Legendary].pointsToAdvance == PlayerModel.instance.leaguePoints), "no leaderboard");
			}
		}

		[Fact]
		public void TheLeagueOfThePointsFollowsTheLeagueRewardsThresholds()
		{
			using (TestGame game = new TestGame()) {
				game.Start();
				Assert.True(game.RunUntil(() => LeagueModel.instance != null && LeagueModel.instance.allLeagueInfo != null));
				LeagueModel league = LeagueModel.instance;
				Assert.Equal(LeagueRank.None, league.GetLeagueFromPoints(1499));
				Assert.Equal(LeagueRank.Bronze1, league.GetLeagueFromPoints(1500));
				Assert.Equal(LeagueRank.Bronze1, league.GetLeagueFromPoints(1799));
				Assert.Equal(LeagueRank.Master, league.GetLeagueFromPoints(1800));
				Assert.Equal(LeagueRank.Legendary, league.GetLeagueFromPoints(2200));
				Assert.Equal(LeagueRank.Legendary, league.GetLeagueFromPoints(3500));
			}
		}
	}
}
