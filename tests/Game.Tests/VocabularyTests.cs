/*
 * Checks the shared text tables as the models load them at start-up: a league name with a quoted
 * comma, that league's numbers, and a localization key with no string.
 */
using Xunit;

namespace Game.Tests
{
	/// <summary>The shared vocabulary as the game's models use it.</summary>
	public class VocabularyTests
	{
		[Fact]
		public void AQuotedCommaStaysInsideItsColumnAndAKeyWithNoStringShowsTheKey()
		{
			using (TestGame game = new TestGame()) {
				game.Start();
				Assert.True(game.RunUntil(() => LeagueModel.instance != null && LeagueModel.instance.allLeagueInfo != null));
				LeagueInfo legendary = LeagueModel.instance.allLeagueInfo[LeagueRank.Legendary];
				// The comma belongs to the quoted name, so the columns after it still give the
				// points and the reward.
				Assert.Equal("Legendary League, Top Racers", legendary.displayName);
				Assert.Equal(1500, legendary.pointsToAdvance);
				Assert.Equal(20, legendary.diamondReward);
				// A key that is not found comes back unchanged rather than as an empty string.
				Assert.Equal("NO_SUCH_KEY", LocalizationModel.instance.GetLocalizedString("NO_SUCH_KEY"));
			}
		}
	}
}
