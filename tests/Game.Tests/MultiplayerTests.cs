using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Multiplayer races, thief races and the league (issue #18).</summary>
	public class MultiplayerTests
	{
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
