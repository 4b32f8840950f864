/*
 * Drives the account, options and service flows through the HUD the way a player would: it presses
 * buttons and types into text inputs found by their scene paths. It then checks both the game's
 * player model and what the server returns over HTTP. Panel helpers build paths as
 * HUD/<panel>(Clone)/<child>, so a panel must exist before its children are used, and Type and
 * Alert wait for that with RunUntil. Register walks the whole temporary-account signup chain in
 * order, and most tests start from RegisteredPlayerInAccountSettings, which builds on it. Call
 * posts JSON straight to the server, so a test can create other accounts or read back the stored
 * player record.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Account, options and the service buttons, through the panels as the game opens them.</summary>
	public class AccountTests
	{
		/// <summary>
		/// One password for every registration and login here; Register, the direct
		/// LoginUserAccount calls and the password-change test all rely on it matching.
		/// </summary>
		const string PASSWORD = "secret1";

		/// <summary>Types into the text input of that name on the panel.</summary>
		static void Type(TestGame game, string panel, string input, string text)
		{
			// Instantiated panels carry the (Clone) suffix, so panel ChangeEmailPanel and input
			// newEmailText give HUD/ChangeEmailPanel(Clone)/newEmailText.
			string path = "HUD/" + panel + "(Clone)/" + input;
			// Panels appear some frames after the press that opens them, so this polls with
			// RunUntil's limit set to 10; on failure the message names the missing path.
			Assert.True(game.RunUntil(() => GameObject.Find(path) != null, 10f), "no input " + path);
			GameObject.Find(path).GetComponent<tk2dUITextInput>().Text = text;
		}

		static void Press(TestGame game, string panel, string button)
		{
			// Builds the same HUD/<panel>(Clone)/ path as Type, but does not first wait for the
			// panel to appear.
			game.Press("HUD/" + panel + "(Clone)/" + button);
		}

		static string Description(string panel)
		{
			// Assumes the panel is already in the scene; Find returning null would throw here
			// rather than fail an assertion.
			return GameObject.Find("HUD/" + panel + "(Clone)/description").GetComponent<SpriteText>().Text;
		}

		/// <summary>
		/// Expected texts come from the same localization model the game uses, so the assertions
		/// hold in whichever language is active.
		/// </summary>
		static string Localized(string key) { return LocalizationModel.instance.GetLocalizedString(key); }

		/// <summary>Waits for the alert, reads its description and presses its OK.</summary>
		static string Alert(TestGame game)
		{
			// The alert opens only after the server has answered, so this waits for it before
			// reading its text.
			Assert.True(game.RunUntil(() => GameObject.Find("HUD/AlertPanel(Clone)") != null), "no alert");
			string text = Description("AlertPanel");
			// Dismissing the alert lets the next step reach the panel underneath instead of
			// finding a stale alert.
			Press(game, "AlertPanel", "yesButton");
			return text;
		}

		/// <summary>The player's record as the server keeps it.</summary>
		static JsonElement ServerPlayer(TestGame game)
		{
			// Asks the server to sync only the player model, using the current auth token, and
			// returns the player object that tests compare with the local model.
			return Call(game, "SyncPlayerModels", new { auth_token = PlayerModel.instance.authToken, models = new[] { "player" } }).GetProperty("player");
		}

		/// <summary>A new player, registered, with the account settings open from the player info button.</summary>
		static TestGame RegisteredPlayerInAccountSettings(string name)
		{
			TestGame game = new TestGame();
			game.StartAsNewPlayer();
			Register(game, name);
			// Once the account is registered, the same player info button opens the account
			// settings instead of the temporary-account panel.
			game.Press("HUD/PlayerInfoButton/button");
			Assert.True(game.RunUntil(() => GameObject.Find("HUD/AccountSettingsPanel(Clone)") != null), "no account settings");
			return game;
		}

		static void Rename(TestGame game, string name)
		{
			// The outcome of the rename comes back as an alert, which the caller reads with Alert.
			Press(game, "AccountSettingsPanel", "usernameButton");
			Type(game, "ChangeUsernamePanel", "newLoginInput", name);
			Press(game, "ChangeUsernamePanel", "yesButton");
		}

		/// <summary>A call to the server stand-in, as the game's client makes it; the reply as JSON.</summary>
		static JsonElement Call(TestGame game, string call, object request)
		{
			// Each call creates its own HttpClient and disposes of it afterwards; .Result blocks
			// until the reply arrives, which keeps the test steps in order.
			using (HttpClient client = new HttpClient()) {
				// The call name is appended to the server's base URL and the request is serialized
				// as the JSON body. For example, LoginUserAccount with new { login_name, password
				// } posts {"login_name":…,"password":…}.
				HttpResponseMessage reply = client.PostAsync(game.Server.Url + call, new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json")).Result;
				// The reply's status is not checked; its body is parsed and the root element
				// returned.
				return JsonDocument.Parse(reply.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		/// <summary>A new player registers the temporary account: player info → create account → name, e-mail, password, avatar (none picked when null).</summary>
		static void Register(TestGame game, string name, string avatar = "avatar4")
		{
			game.Press("HUD/PlayerInfoButton/button");
			// On a new player the info button opens the temporary-account panel. Create starts the
			// chain of username, e-mail, password and avatar panels, each opened by the previous
			// yes.
			Press(game, "TempAccountPanel", "createButton");
			Type(game, "ChangeUsernamePanel", "newLoginInput", name);
			Press(game, "ChangeUsernamePanel", "yesButton");
			Type(game, "ChangeEmailPanel", "newEmailText", name + "@mail.com");
			Press(game, "ChangeEmailPanel", "yesButton");
			// Both password inputs get the same text so that the confirmation matches.
			Type(game, "ChangePasswordPanel", "inputText1", PASSWORD);
			Type(game, "ChangePasswordPanel", "inputText2", PASSWORD);
			Press(game, "ChangePasswordPanel", "yesButton");
			// With avatar null nothing is picked and the panel keeps its preselection, which the
			// preselection test expects to be avatar 1.
			if (avatar != null) Press(game, "ChangeAvatarPanel", avatar);
			Press(game, "ChangeAvatarPanel", "yesButton");
			// Registration finishes asynchronously; the model's temp-account flag turning off is
			// the sign that it went through.
			Assert.True(game.RunUntil(() => !PlayerModel.instance.isTempAccount), "the account was not registered");
		}

		[Fact]
		public void ANewPlayerRegistersTheTempAccountAndTheServerHasIt()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(PlayerModel.instance.isTempAccount);
				Register(game, "racer_one");
				Assert.Equal("racer_one", PlayerModel.instance.displayName);
				// Register's default avatar4 shows up as avatarID 4.
				Assert.Equal(4, PlayerModel.instance.avatarID);

				// A direct login with the same name and password proves the server stored the
				// e-mail and avatar entered in the panels.
				JsonElement account = Call(game, "LoginUserAccount", new { login_name = "racer_one", password = PASSWORD });
				Assert.Equal("racer_one@mail.com", account.GetProperty("email").GetString());
				Assert.Equal(4, account.GetProperty("avatar_id").GetInt32());
			}
		}

		[Fact]
		public void AUsernameChangeRefusesATakenNameIsFreeOnceThenCostsDiamonds()
		{
			using (TestGame game = RegisteredPlayerInAccountSettings("racer_one")) {
				// Registers another account straight on the server so that this name is already
				// taken before the rename.
				Call(game, "RegisterUserAccount", new { login_name = "taken_name", password = PASSWORD, email = "", avatar_id = 1 });
				Rename(game, "taken_name");
				Assert.Equal(Localized("LOGIN_NAME_TAKEN"), Alert(game));
				// Closes the username panel after the refusal, so the next Rename opens it again
				// from the account settings.
				Press(game, "ChangeUsernamePanel", "smallCloseButton");

				Rename(game, "racer_two");
				Assert.Equal(Localized("LOGIN_NAME_CHANGED"), Alert(game));
				// The first change is free, so the new player still has 100 diamonds.
				Assert.Equal(100, PlayerModel.instance.playerCurrency.Diamonds);

				Rename(game, "racer_three");
				Assert.Equal(Localized("LOGIN_NAME_CHANGED"), Alert(game));
				Assert.Equal("racer_three", PlayerModel.instance.displayName);
				// The second change costs diamondCostChangeName, and the server's diamond count
				// must equal the local one.
				Assert.Equal(100 - ServerVarsModel.diamondCostChangeName, PlayerModel.instance.playerCurrency.Diamonds);
				Assert.Equal(PlayerModel.instance.playerCurrency.Diamonds, ServerPlayer(game).GetProperty("diamonds").GetInt32());

				// The test expects this third change to be refused, meaning the diamonds left are
				// fewer than the cost; the name then stays racer_three both locally and on the
				// server.
				Rename(game, "racer_four");
				Assert.Equal(Localized("NOT_ENOUGH_DIAMOND"), Alert(game));
				Assert.Equal("racer_three", PlayerModel.instance.displayName);
				Assert.Equal("racer_three", ServerPlayer(game).GetProperty("display_name").GetString());
			}
		}

		[Fact]
		public void AnEmailChangeRefusesAMalformedAddress()
		{
			using (TestGame game = RegisteredPlayerInAccountSettings("racer_one")) {
				Press(game, "AccountSettingsPanel", "emailButton");
				// An address with no part after the dot in the domain, which the test expects to
				// be refused.
				Type(game, "ChangeEmailPanel", "newEmailText", "racer@mail");
				Press(game, "ChangeEmailPanel", "yesButton");
				Assert.Equal(Localized("INVALID_EMAIL"), Alert(game));

				// The e-mail panel stays open after the alert, so the address is retyped and
				// confirmed in the same panel.
				Type(game, "ChangeEmailPanel", "newEmailText", "new.racer@mail.com");
				Press(game, "ChangeEmailPanel", "yesButton");
				Assert.Equal(Localized("EMAIL_UPDATED"), Alert(game));
				Assert.Equal("new.racer@mail.com", PlayerModel.instance.email);
				Assert.Equal("new.racer@mail.com", ServerPlayer(game).GetProperty("email").GetString());
			}
		}

		[Fact]
		public void APasswordChangeRefusesAWrongOldPassword()
		{
			using (TestGame game = RegisteredPlayerInAccountSettings("racer_one")) {
				Press(game, "AccountSettingsPanel", "passwordButton");
				// The new passwords match, so the refusal can only be caused by the wrong current
				// password.
				Type(game, "ChangePasswordPanel", "currentPassInputText", "wrong11");
				Type(game, "ChangePasswordPanel", "inputText1", "newpass1");
				Type(game, "ChangePasswordPanel", "inputText2", "newpass1");
				Press(game, "ChangePasswordPanel", "yesButton");
				Assert.Equal(Localized("INVALID_PASSWORD"), Alert(game));

				// Only the current password is retyped; both new-password inputs still hold
				// newpass1.
				Type(game, "ChangePasswordPanel", "currentPassInputText", PASSWORD);
				Press(game, "ChangePasswordPanel", "yesButton");
				Assert.Equal(Localized("PASSWORD_CHANGED"), Alert(game));
				// A login with the new password returns the account, proving the server changed
				// it.
				Assert.Equal("racer_one", Call(game, "LoginUserAccount", new { login_name = "racer_one", password = "newpass1" }).GetProperty("login_name").GetString());
			}
		}

		[Fact]
		public void TheAvatarAndTheFlagChangeInTheGameAndTheServer()
		{
			using (TestGame game = RegisteredPlayerInAccountSettings("racer_one")) {
				Press(game, "AccountSettingsPanel", "avatarButton");
				Press(game, "ChangeAvatarPanel", "avatar7");
				Press(game, "ChangeAvatarPanel", "yesButton");
				// Polls until the model reports avatar 7 rather than asserting at once.
				Assert.True(game.RunUntil(() => PlayerModel.instance.avatarID == 7));

				// A new account starts with its flag shown; the activeFlag toggle turns it off.
				Assert.True(PlayerModel.instance.showFlag);
				Press(game, "AccountSettingsPanel", "activeFlag");
				Assert.True(game.RunUntil(() => !PlayerModel.instance.showFlag));

				// Both changes are read back from the server's player record.
				JsonElement player = ServerPlayer(game);
				Assert.Equal(7, player.GetProperty("avatar_id").GetInt32());
				Assert.False(player.GetProperty("show_flag").GetBoolean());
			}
		}

		[Fact]
		public void TheAvatarPanelPreselectsTheCurrentAvatarAndTheAccountSettingsShowAndWork()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// No avatar is picked during signup, so the player ends up with avatar 1.
				Register(game, "racer_one", null);
				Assert.Equal(1, PlayerModel.instance.avatarID);
				game.Press("HUD/PlayerInfoButton/button");
				Assert.True(game.RunUntil(() => GameObject.Find("HUD/AccountSettingsPanel(Clone)") != null), "no account settings");
				Assert.Equal("racer_one", GameObject.Find("HUD/AccountSettingsPanel(Clone)/usernameText").GetComponent<SpriteText>().Text);
				Press(game, "AccountSettingsPanel", "avatarButton");
				// Opening the panel from the settings preselects the current avatar through the
				// panel's static tempAvatarID.
				Assert.Equal(1, ChangeAvatarPanelScript.tempAvatarID);
				// Back and Skip belong to account creation, not to a change from the settings.
				foreach (string button in new[] { "fbButton", "backButton", "skipButton" }) Assert.Null(GameObject.Find("HUD/ChangeAvatarPanel(Clone)/" + button));
				// Confirming without a new pick must close the panel and keep avatar 1 on the
				// server.
				Press(game, "ChangeAvatarPanel", "yesButton");
				Assert.True(game.RunUntil(() => GameObject.Find("HUD/ChangeAvatarPanel(Clone)") == null));
				Assert.Equal(1, ServerPlayer(game).GetProperty("avatar_id").GetInt32());
				// Engine.errors collects errors raised during the run; an empty list shows the
				// whole flow raised none.
				Assert.Empty(Engine.errors);
			}
		}

		/// <summary>After a logout the login panel stays (its Confirm and No do not close it) until a login, here of an account with the Facebook picture (avatar 0).</summary>
		[Fact]
		public void AfterALogoutTheLoginPanelStaysUntilALoginAndTheFacebookAvatarShows()
		{
			using (TestGame game = RegisteredPlayerInAccountSettings("racer_one")) {
				// An account with avatar_id 0, created on the server, to log into after the
				// logout.
				Call(game, "RegisterUserAccount", new { login_name = "face_racer", password = PASSWORD, email = "", avatar_id = 0 });
				Press(game, "AccountSettingsPanel", "logoutButton");
				// Confirming the logout brings up the login panel.
				Press(game, "ConfirmationPanel", "yesButton");
				// Yes on the login panel must leave it open, and the panel has no no-button at
				// all.
				Press(game, "UserLoginPanel", "yesButton");
				Assert.Null(GameObject.Find("HUD/UserLoginPanel(Clone)/noButton"));
				Type(game, "UserLoginPanel", "usernameInput", "face_racer");
				Type(game, "UserLoginPanel", "passwordInput", PASSWORD);
				Press(game, "UserLoginPanel", "loginButton");
				// The login is complete once the player has synced under the new login name.
				Assert.True(game.RunUntil(() => PlayerModel.instance.playerSynced && PlayerModel.instance.loginName == "face_racer"), "no login");
				// One extra second gives the player info button time to refresh its picture for
				// avatar 0.
				game.Run(1f);
				Assert.True(GameObject.Find("HUD/PlayerInfoButton").GetComponent<PlayerInfoButtonScript>().facebookSprite.activeSelf);
				game.Press("HUD/PlayerInfoButton/button");
				Assert.True(game.RunUntil(() => GameObject.Find("HUD/AccountSettingsPanel(Clone)") != null), "no account settings");
				Assert.Equal("face_racer", GameObject.Find("HUD/AccountSettingsPanel(Clone)/usernameText").GetComponent<SpriteText>().Text);
				Assert.Empty(Engine.errors);
			}
		}

		[Fact]
		public void OptionsAreKeptAfterARestart()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				game.Press("HUD/StatsBar/optionsButton");
				// Sound is pressed once; after the restart the test expects sound volume 0.
				Press(game, "OptionsPrefab", "soundButton");
				// Music is pressed twice; the test expects music volume 1 afterwards and the town
				// music at AUDIO_VOLUME[1].
				Press(game, "OptionsPrefab", "musicButton");
				Press(game, "OptionsPrefab", "musicButton");
				Press(game, "OptionsPrefab", "pushNotifButton");
				Assert.Equal(SoundController.AUDIO_VOLUME[1], GameController.instance.townMusic.volume);
				Press(game, "OptionsPrefab", "languageButton");
				Press(game, "OptionsPrefab", "languagePanel/flagRussiaButton");

				// Starts the game again against the same server; each option must come back
				// through the synced player.
				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance.playerSynced), "the player was not synced");
				Assert.Equal(0, PlayerModel.instance.optionsSoundVolume);
				Assert.Equal(1, PlayerModel.instance.optionsMusicVolume);
				Assert.Equal(0, PlayerModel.instance.optionsPushNotifications);
				Assert.Equal(Language.Russian, PlayerModel.instance.optionsLanguage);
				// The language value is now read from the Russian localization.
				Assert.Equal("Русский", Localized("LANGUAGE_VALUE"));
			}
		}

		[Fact]
		public void TheFreeDiamondsFeedbackAndReplayButtonsOpenOnlyWhatTheirStandInsAllow()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				// The diamonds button only shows a not-supported alert; dismissing it leaves the
				// free-diamonds panel behind.
				game.Press("HUD/StatsBar/diamondsButton");
				Assert.True(game.RunUntil(() => GameObject.Find("HUD/AlertPanel(Clone)") != null), "no bank");
				Assert.Equal(Localized("NOT_SUPPORTED"), Description("AlertPanel"));
				Press(game, "AlertPanel", "yesButton");
				Assert.Null(GameObject.Find("HUD/FreeDiamondsPanel(Clone)/offerRow"));
				// The sharing row closes the panel and grants nothing, so the diamonds stay at
				// 100.
				Press(game, "FreeDiamondsPanel", "twitterRow/twitterButton");
				Assert.Null(GameObject.Find("HUD/FreeDiamondsPanel(Clone)"));
				Assert.Equal(100, PlayerModel.instance.playerCurrency.Diamonds);

				// The feedback form and the recording are outside services: their stand-ins only log the request.
				StringWriter log = new StringWriter();
				// Console output is sent to a StringWriter while the two buttons are pressed, and
				// restored in finally even if a press throws.
				TextWriter console = Console.Out;
				Console.SetOut(log);
				try {
					game.Press("HUD/FeedbackButtonContainer/FeedbackButton/feedbackButton");
					game.Press("HUD/ReplayButton");
				} finally {
					Console.SetOut(console);
				}
				// Both services are checked only through the method names they write to the
				// console.
				Assert.Contains("BetaFeedbackController.TriggerFeedback", log.ToString());
				Assert.Contains("EveryplayController.ShowLastRecording", log.ToString());
			}
		}
	}
}
