using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Account, options and the service buttons (issue #7), through the panels as the game opens them.</summary>
	public class AccountTests
	{
		const string PASSWORD = "secret1";

		/// <summary>Types into the text input of that name on the panel.</summary>
		static void Type(TestGame game, string panel, string input, string text)
		{
			string path = "HUD/" + panel + "(Clone)/" + input;
			Assert.True(game.RunUntil(() => GameObject.Find(path) != null, 10f), "no input " + path + Host.HostConsole.Look());
			GameObject.Find(path).GetComponent<tk2dUITextInput>().Text = text;
		}

		static void Press(TestGame game, string panel, string button)
		{
			game.Press("HUD/" + panel + "(Clone)/" + button);
		}

		static string Description(string panel)
		{
			return GameObject.Find("HUD/" + panel + "(Clone)/description").GetComponent<SpriteText>().Text;
		}

		/// <summary>A call to the server stand-in, as the game's client makes it; the reply as JSON.</summary>
		static JsonElement Call(TestGame game, string call, object request)
		{
			using (HttpClient client = new HttpClient()) {
				HttpResponseMessage reply = client.PostAsync(game.Server.Url + call, new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json")).Result;
				return JsonDocument.Parse(reply.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		/// <summary>A new player registers the temporary account: player info → create account → name, e-mail, password, avatar.</summary>
		static void Register(TestGame game, string name)
		{
			game.Press("HUD/PlayerInfoButton/button");
			Press(game, "TempAccountPanel", "createButton");
			Type(game, "ChangeUsernamePanel", "newLoginInput", name);
			Press(game, "ChangeUsernamePanel", "yesButton");
			Type(game, "ChangeEmailPanel", "newEmailText", name + "@mail.com");
			Press(game, "ChangeEmailPanel", "yesButton");
			Type(game, "ChangePasswordPanel", "inputText1", PASSWORD);
			Type(game, "ChangePasswordPanel", "inputText2", PASSWORD);
			Press(game, "ChangePasswordPanel", "yesButton");
			Press(game, "ChangeAvatarPanel", "avatar4");
			Press(game, "ChangeAvatarPanel", "yesButton");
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
				Assert.Equal(4, PlayerModel.instance.avatarID);

				JsonElement account = Call(game, "LoginUserAccount", new { login_name = "racer_one", password = PASSWORD });
				Assert.Equal("racer_one@mail.com", account.GetProperty("email").GetString());
				Assert.Equal(4, account.GetProperty("avatar_id").GetInt32());
			}
		}
	}
}
