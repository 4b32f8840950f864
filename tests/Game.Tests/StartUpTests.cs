using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Start-up: from the loading scene into the game (issue #6).</summary>
	public class StartUpTests
	{
		[Fact]
		public void ANewPlayerPicksACharacterAndIsRegisteredAndSynced()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.Equal("PlayScene", Application.loadedLevelName);
				Assert.StartsWith("player", PlayerModel.instance.loginName);
				Assert.False(string.IsNullOrEmpty(PlayerModel.instance.authToken));
				Assert.Equal(1000, PlayerModel.instance.playerCurrency.Gold);
				Assert.Contains(GameController.currentGameState, new[] { GameState.Town, GameState.Map });
			}
		}
	}
}
