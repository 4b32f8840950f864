/*
 * Drives start-up from LoadingScene into PlayScene. It covers a new player's intro and character
 * pick, a second start that reuses the save, an account known to the server that logs in from
 * another device, and a stopped server. Panel finds an active alert panel by its title. OtherArea
 * leaves out exceptions raised in RingShopPanel, so only start-up errors fail the checks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Start-up: from the loading scene into the game.</summary>
	public class StartUpTests
	{
		/// <summary>The active panels of a class that show this text in their title.</summary>
		static T Panel<T>(string title) where T : AlertPanelScript
		{
			// This gives null when no active panel has that title. The tests use that both to wait
			// for a panel and to check that it has closed.
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.title.Text == title);
		}

		[Fact]
		public void ANewPlayerPicksACharacterAndIsRegisteredAndSynced()
		{
			using (TestGame game = new TestGame()) {
				game.Start();
				// Either the character panel or a continue button ends the wait.
				Assert.True(game.RunUntil(() => StartingCharacterPanel.isStartingCharacterPanelShowing || GameObject.Find("continueButton") != null));
				Assert.True(LoadingModel.IsNewGame());
				game.Press("continueButton");
				// TestGame.Press waits for a new object when the last press used the same name, so
				// this second press lands on the next intro page's button.
				game.Press("continueButton");
				Assert.True(StartingCharacterPanel.isStartingCharacterPanelShowing);
				game.Press("characterButton1");
				game.Press("confirmationYesButton");
				Assert.True(game.RunUntil(() => PlayerModel.instance.playerSynced && ThiefModel.allThieves != null));
				game.Run(1f);
				Assert.Equal("PlayScene", Application.loadedLevelName);
				Assert.StartsWith("player", PlayerModel.instance.loginName);
				Assert.False(string.IsNullOrEmpty(PlayerModel.instance.authToken));
				// A new player starts with 1000 gold.
				Assert.Equal(1000, PlayerModel.instance.playerCurrency.Gold);
				// LoadingModel.DoneSyncingGame: a new player (no league points, battle tutorial not done) goes to the map.
				Assert.Equal(GameState.Map, GameController.currentGameState);
				// Nothing is left open over the game (no purchase offers from the buildings' checks).
				Assert.Empty(PanelModel.allPanels);
				Assert.Empty(Engine.errors.Where(e => !OtherArea(e)));
			}
		}

		/// <summary>Exceptions from panels other areas are wiring now (ring shop...), not from the start-up.</summary>
		static bool OtherArea(Exception e)
		{
			// An exception that was never thrown has no stack trace and counts as a start-up
			// error. Any frame text containing "RingShopPanel." marks it as from the other area.
			return e.StackTrace != null && e.StackTrace.Contains("RingShopPanel.");
		}

		[Fact]
		public void ASecondStartLoadsTheSaveAndSyncsWithoutAsking()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				string loginName = PlayerModel.instance.loginName;
				string token = PlayerModel.instance.authToken;
				Assert.Equal(CharacterID.Cliff, PlayerCustomizationModel.instance.currentCharacter);
				// Start resets the engine but keeps this game's DataDir, so the second start reads
				// the save the first one wrote.
				game.Start();
				game.Run(0.1f);
				Assert.False(LoadingModel.IsNewGame());
				Assert.Equal(loginName, PlayerModel.instance.loginName);
				Assert.True(game.RunUntil(() => PlayerModel.instance.playerSynced && ThiefModel.allThieves != null));
				game.Run(1f);
				Assert.Equal(token, PlayerModel.instance.authToken);
				Assert.Equal(CharacterID.Cliff, PlayerCustomizationModel.instance.currentCharacter);
				Assert.Empty(PanelModel.allPanels);
				Assert.Empty(Engine.errors.Where(e => !OtherArea(e)));
			}
		}

		[Fact]
		public void AKnownAccountLogsInFromTheLoginPanelAndAWrongPasswordShowsTheServersError()
		{
			// One server serves both games. It is passed in, so neither game owns it, and the
			// first game's Dispose leaves it running for the second.
			using (GameServerProcess server = new GameServerProcess()) {
				using (TestGame game = new TestGame(server)) {
					game.StartAsNewPlayer();
					// The account panels give the temporary account a name and password.
					bool registered = false;
					ServerController.instance.RegisterUserAccount(0f, "secret1", "", "Alice", 1, (r, s) => registered = true, null, null);
					// The flag is set by the success callback; the test waits for it before the
					// first game is disposed.
					Assert.True(game.RunUntil(() => registered));
				}
				// Another device of the player: the server knows the account and asks for its password.
				using (TestGame game = new TestGame(server)) {
					game.Start();
					Assert.True(game.RunUntil(() => Panel<AlertPanelScript>("Existing Account") != null));
					game.Press("yesButton");
					Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<UserLoginPanelScript>() != null));
					UserLoginPanelScript login = UnityEngine.Object.FindObjectOfType<UserLoginPanelScript>();
					// The name field is filled in from the account the server reports.
					Assert.Equal("Alice", login.usernameInput.Text);
					login.passwordInput.Text = "wrong12";
					game.Press("loginButton");
					Assert.True(game.RunUntil(() => Panel<AlertPanelScript>("Login Failed") != null));
					Assert.Equal("The name or password is not correct.", Panel<AlertPanelScript>("Login Failed").description.Text);
					Assert.False(PlayerModel.instance.playerSynced);
					// The alert is closed by its yes button, found by its path under the HUD.
					game.Press("HUD/AlertPanel(Clone)/yesButton");
					Assert.Null(Panel<AlertPanelScript>("Login Failed"));

					login.passwordInput.Text = "secret1";
					game.Press("loginButton");
					Assert.True(game.RunUntil(() => PlayerModel.instance.playerSynced && ThiefModel.allThieves != null));
					// The login name the player ends up with is the lower-case form of the
					// registered name.
					Assert.Equal("alice", PlayerModel.instance.loginName);
					Assert.Null(UnityEngine.Object.FindObjectOfType<UserLoginPanelScript>());
					Assert.Empty(Engine.errors.Where(e => !OtherArea(e)));
				}
			}
		}

		[Fact]
		public void WithTheServerStoppedTheDisconnectedPanelShows()
		{
			// The server is disposed before the game gets it. Since the game does not own it, the
			// game's Dispose does not dispose it a second time.
			GameServerProcess stopped = new GameServerProcess();
			stopped.Dispose();
			using (TestGame game = new TestGame(stopped)) {
				game.Start();
				Assert.True(game.RunUntil(() => Panel<AlertPanelScript>("Disconnected") != null));
				Assert.False(PlayerModel.instance.playerSynced);
			}
		}
	}
}
