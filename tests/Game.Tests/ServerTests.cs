/*
 * Runs the game's server client against a GameServerProcess. It checks that start-up syncs the
 * clock, that a server stopped before start-up brings the disconnected panel, and that an unknown
 * auth token sends the player to the login panel.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's server client, ServerController, against the server stand-in.</summary>
	public class ServerTests
	{
		[Fact]
		public void TheStartSyncsTheClockWithTheServer()
		{
			using (TestGame game = new TestGame()) {
				game.Start();
				Assert.True(game.RunUntil(() => ServerController.instance.HasInternet()));
				// The check uses the game model's time once that model exists, and the server
				// variables' time before then. Either must be within 5 seconds of real UTC.
				Assert.True(Math.Abs((GameModel.instance == null ? ServerVarsModel.instance.GetCurrentServerTime() : GameModel.instance.GetCurrentTime()).Subtract(DateTime.UtcNow).TotalSeconds) < 5);
			}
		}

		[Fact]
		public void WithTheServerDownTheTimeSyncFailsAndTheDisconnectedPanelShows()
		{
			using (TestGame game = new TestGame()) {
				// The game owns this server, so disposing it before Start makes every request
				// fail. The wait allows 40 seconds for the failure to surface.
				game.Server.Dispose();
				game.Start();
				Assert.True(game.RunUntil(() => GameObject.Find("DisconnectedPanel(Clone)") != null, 40f));
				Assert.False(ServerController.instance.HasInternet());
			}
		}

		[Fact]
		public void ATokenTheServerDoesNotKnowLeadsToTheLoginPanel()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.Start();
				Engine.Step(HostConsole.Step);
				PlayerModel.instance.SetAuthToken("not-a-token");
				Assert.True(game.RunUntil(() => UserLoginPanelScript.isLoginPanelShowing, 30f));
				Assert.False(PlayerModel.instance.playerSynced);
			}
		}
	}
}
