/*
 * Drives the game through host console commands and checks both the text they print and the game
 * state they leave. The commands are type, look, press, hold, drag and wait. Console runs each
 * line through a new HostConsole that writes into a StringWriter, and returns everything printed.
 * WithFriendBuddy registers a second account on the test server over HTTP, then finds and adds it
 * as a friend through the UI. The friend tests build on it.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The host's console: typing, holding, dragging, and a wait that keeps the game's clock.</summary>
	public class HostConsoleTests
	{
		/// <summary>Runs the console's commands; what they printed.</summary>
		static string Console(TestGame game, params string[] lines)
		{
			StringWriter output = new StringWriter();
			HostConsole console = new HostConsole(output);
			foreach (string line in lines) {
				// Execute returns false for a line it could not carry out, and that fails the
				// test.
				Assert.True(console.Execute(line));
				// Half a second of game time after each line lets the UI react before the next
				// command.
				game.Run(0.5f);
			}
			return output.ToString();
		}

		/// <summary>A new player who searched Buddy by typing the name, and added him.</summary>
		static TestGame WithFriendBuddy()
		{
			TestGame game = new TestGame();
			using (HttpClient client = new HttpClient())
				client.PostAsync(game.Server.Url + "RegisterUserAccount", new StringContent("{\"login_name\":\"Buddy\",\"password\":\"secret1\",\"avatar_id\":3}", Encoding.UTF8, "application/json")).Wait();
			game.StartAsNewPlayer();
			game.Press("friendsButton");
			game.Press("addFriendButton");
			string shown = Console(game, "type HUD/AddFriendPanelPrefab(Clone)/usernameInput Buddy", "look", "press HUD/AddFriendPanelPrefab(Clone)/yesButton");
			// The look output reports the input field's text, which proves the type command
			// reached the field.
			Assert.Contains("input usernameInput: \"Buddy\"", shown);
			game.Press("HUD/PlayerInfoPanel(Clone)/yesButton");
			// Buddy is looked up in lower case, "buddy".
			Assert.True(game.RunUntil(() => FriendsModel.instance.GetFriendsInfo("buddy") != null), "Buddy was not found");
			game.Press("HUD/AddFriendPanelPrefab(Clone)/noButton");
			return game;
		}

		[Fact]
		public void TypingANameFindsAFriend()
		{
			using (TestGame game = WithFriendBuddy()) Assert.True(FriendsModel.instance.GetFriendsInfo("buddy").isFriend);
		}

		[Fact]
		public void HoldingAFriendsChatButtonPinsThem()
		{
			using (TestGame game = WithFriendBuddy()) {
				// Holding for 2.2 s prints exactly one line.
				Assert.Equal("held chatButton\n", Console(game, "hold chatButton 2.2"));
				Assert.Contains(FriendsModel.instance.GetFriendsInfo("buddy"), FriendsModel.instance.pinnedFriendsList);
			}
		}

		[Fact]
		public void ADragUpFromTheRacersQuickChatShowsTheTopEmoticonOverThem()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel(RaceState.Racing), "no race");
				Assert.DoesNotContain("emoticon Happy", Console(game, "look"));
				// Converts the quick chat's world position to screen coordinates through the HUD
				// camera, where the drag command works.
				Vector2 p = HUD.instance.hudCamera.WorldToScreenPoint(RaceHUD.instance.playerQuickChat.transform.position);
				// InvariantCulture keeps a "." decimal separator in the command on any machine
				// culture. The drag ends 150 pixels above where it starts.
				Assert.Contains("emoticon Happy", Console(game, string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {0} {2}", p.x, p.y, p.y + 150f), "look"));
			}
		}

		[Fact]
		public void AWaitLetsTheGamesClockPassAsItsFramesDo()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				System.DateTime before = ServerVarsModel.instance.GetCurrentServerTime();
				float frameTime = Time.time;
				Assert.True(new HostConsole(new StringWriter()).Execute("wait 2"));
				// Wait 2 must advance frame time by exactly 2 s, to three decimals. The server
				// clock must advance at least as much.
				Assert.Equal(2f, Time.time - frameTime, 3);
				Assert.True((ServerVarsModel.instance.GetCurrentServerTime() - before).TotalSeconds >= 2.0, "the clock fell behind the frames");
			}
		}
	}
}
