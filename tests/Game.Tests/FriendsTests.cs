using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Friends, chat and quick chat: search and add, the friends panel and map markers, the chat count, pins.</summary>
	public class FriendsTests
	{
		/// <summary>A call to the server stand-in as another player's client makes it; the reply as JSON.</summary>
		static JsonElement Call(TestGame game, string call, object request)
		{
			using (HttpClient client = new HttpClient()) {
				HttpResponseMessage reply = client.PostAsync(game.Server.Url + call, new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json")).Result;
				return JsonDocument.Parse(reply.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		/// <summary>Another player, registered on their own device; their token.</summary>
		static string OtherPlayer(TestGame game, string name)
		{
			return Call(game, "RegisterUserAccount", new { login_name = name, password = "secret1", avatar_id = 3 }).GetProperty("auth_token").GetString();
		}

		static GameObject Shown(TestGame game, string path)
		{
			Assert.True(game.RunUntil(() => GameObject.Find(path) != null, 10f), "no " + path);
			return GameObject.Find(path);
		}

		/// <summary>The friends panel's add button, the name typed into the search panel, Search.</summary>
		static void Search(TestGame game, string name)
		{
			game.Press("friendsButton");
			game.Press("addFriendButton");
			Shown(game, "HUD/AddFriendPanelPrefab(Clone)/usernameInput").GetComponent<tk2dUITextInput>().Text = name;
			game.Press("HUD/AddFriendPanelPrefab(Clone)/yesButton");
		}

		/// <summary>Searches the name and adds the player found as a friend.</summary>
		static void AddFriend(TestGame game, string name)
		{
			Search(game, name);
			ShownPlayer(game);
			game.Press("HUD/PlayerInfoPanel(Clone)/yesButton");
			Assert.True(game.RunUntil(() => FriendsModel.instance.friendsInfoList.Exists(f => f.isFriend)), "the friend was not added");
			game.Press("HUD/AddFriendPanelPrefab(Clone)/noButton");
		}

		/// <summary>The name the player info panel shows, once the server has answered.</summary>
		static string ShownPlayer(TestGame game)
		{
			SpriteText title = Shown(game, "HUD/PlayerInfoPanel(Clone)/title").GetComponent<SpriteText>();
			Assert.True(game.RunUntil(() => title.Text != ""), "the player info panel shows no player");
			return title.Text;
		}

		static FriendsChatButton[] ChatButtons()
		{
			return FriendsPanel.instance.friendsScrollList.GetComponentsInChildren<FriendsChatButton>();
		}

		[Fact]
		public void ASearchedPlayerIsAddedAsAFriendAndAnUnknownOrEmptyNameIsNotFound()
		{
			using (TestGame game = new TestGame()) {
				OtherPlayer(game, "Buddy");
				game.StartAsNewPlayer();
				foreach (string name in new[] { "nobody", "" }) {
					Search(game, name);
					SpriteText notFound = GameObject.Find("HUD/AddFriendPanelPrefab(Clone)/description").GetComponent<SpriteText>();
					Assert.True(game.RunUntil(() => notFound.gameObject.activeInHierarchy), "no not-found for '" + name + "'");
					Assert.Equal("Player not found.", notFound.Text);
					Assert.Null(GameObject.Find("HUD/PlayerInfoPanel(Clone)"));
					game.Press("HUD/AddFriendPanelPrefab(Clone)/noButton");
				}

				Search(game, "buddy");
				Assert.Equal("Buddy", ShownPlayer(game));
				game.Press("HUD/PlayerInfoPanel(Clone)/yesButton");
				Assert.True(game.RunUntil(() => FriendsModel.instance.GetFriendsInfo("buddy") != null));
				FriendsInfo buddy = FriendsModel.instance.GetFriendsInfo("buddy");
				Assert.True(buddy.isFriend);
				Assert.Equal(3, buddy.avatarID);
				// The server keeps the friend: a new look-up shows no add button.
				game.Press("HUD/AddFriendPanelPrefab(Clone)/noButton");
				Search(game, "Buddy");
				Assert.Equal("Buddy", ShownPlayer(game));
				Assert.Null(GameObject.Find("HUD/PlayerInfoPanel(Clone)/yesButton"));
			}
		}

		[Fact]
		public void AnAddedFriendShowsInTheFriendsPanelAndOnTheMap()
		{
			using (TestGame game = new TestGame()) {
				OtherPlayer(game, "Buddy");
				game.StartAsNewPlayer();
				Assert.Equal(GameState.Map, GameController.currentGameState);
				AddFriend(game, "Buddy");

				game.Press("friendsButton");
				Assert.Equal("Buddy", ChatButtons()[0].playerName.Text);
				// Buddy has no league points yet: the marker stands on the first stage.
				FriendIconScript marker = Object.FindObjectOfType<FriendIconScript>();
				Assert.NotNull(marker);
				Assert.Equal("Buddy", marker.nameText.Text);
				Assert.Equal(Map.instance.mapButtons[0].transform.position + new Vector3(-1.6f, 1.2f, -0.2f), marker.transform.position);
			}
		}

		[Fact]
		public void TheChatButtonCountsANewMessageUntilTheChatIsOpened()
		{
			using (TestGame game = new TestGame()) {
				string buddyToken = OtherPlayer(game, "Buddy");
				game.StartAsNewPlayer();
				AddFriend(game, "Buddy");
				GameObject badge = FriendsButtonScript.instance.newNotificationBox;
				Assert.False(badge.activeSelf);

				Call(game, "SendChatMessage", new { auth_token = buddyToken, login_name = PlayerModel.instance.loginName, text = "race me" });
				Assert.True(game.RunUntil(() => badge.activeSelf), "no count on the friends button");
				Assert.Equal("1", badge.GetComponentInChildren<SpriteText>().Text);

				game.Press("friendsButton");
				FriendsChatButton chatButton = ChatButtons()[0];
				Assert.True(chatButton.exclamation.activeSelf);
				Assert.True(chatButton.chatButton.Press());
				game.Run(0.5f);
				Assert.EndsWith("): race me", FriendsPanel.instance.chatScrollList.GetComponentInChildren<ChatContainer>().containerText.PlainText);
				Assert.StartsWith("buddy (", FriendsPanel.instance.chatScrollList.GetComponentInChildren<ChatContainer>().containerText.PlainText);
				Assert.False(badge.activeSelf);
			}
		}

		/// <summary>
		/// A finger held on a friend's chat button for that long and lifted there: the button's down, up and pressed
		/// handlers, in the order the button raises them.
		/// </summary>
		static void Hold(TestGame game, FriendsChatButton button, float seconds)
		{
			Handler(button, "ChatButtonDownHandler");
			game.Run(seconds);
			Handler(button, "ChatButtonUpHandler");
			Handler(button, "ChatButtonPressedHandler");
			game.Run(0.5f);
		}

		static void Handler(FriendsChatButton button, string name)
		{
			typeof(FriendsChatButton).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { button.chatButton });
		}

		[Fact]
		public void ALongPressPinsAFriendAndAnotherUnpinsIt()
		{
			using (TestGame game = new TestGame()) {
				OtherPlayer(game, "Buddy");
				game.StartAsNewPlayer();
				AddFriend(game, "Buddy");
				FriendsInfo buddy = FriendsModel.instance.GetFriendsInfo("buddy");
				game.Press("friendsButton");
				// A tap shorter than the pin time only opens the chat.
				Hold(game, ChatButtons()[0], 1f);
				Assert.Empty(FriendsModel.instance.pinnedFriendsList);
				Assert.True(FriendsPanel.instance.friendsTabButton.Press());
				game.Run(0.5f);

				Hold(game, ChatButtons()[0], 2.2f);
				Assert.Contains(buddy, FriendsModel.instance.pinnedFriendsList);
				// The long press also opened the friend's chat; the Friends tab lists them pinned.
				Assert.True(FriendsPanel.instance.friendsTabButton.Press());
				game.Run(0.5f);
				Assert.True(ChatButtons()[0].isPinned);
				Assert.True(ChatButtons()[0].pinImage.activeSelf);

				Hold(game, ChatButtons()[0], 2.2f);
				Assert.Empty(FriendsModel.instance.pinnedFriendsList);
				Assert.True(FriendsPanel.instance.friendsTabButton.Press());
				game.Run(0.5f);
				Assert.False(ChatButtons()[0].pinImage.activeSelf);
			}
		}

		[Fact]
		public void AFriendTheirChatAndThePinAreThereAtTheNextStart()
		{
			using (TestGame game = new TestGame()) {
				string buddyToken = OtherPlayer(game, "Buddy");
				game.StartAsNewPlayer();
				AddFriend(game, "Buddy");
				Call(game, "SendChatMessage", new { auth_token = buddyToken, login_name = PlayerModel.instance.loginName, text = "race me" });
				Assert.True(game.RunUntil(() => FriendsModel.instance.GetFriendsInfo("buddy").chatMessages.Count == 1), "no message");
				game.Press("friendsButton");
				Hold(game, ChatButtons()[0], 2.2f);

				game.Start();
				Assert.True(game.RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced), "no second start");
				game.Run(1f);
				game.Press("friendsButton");
				Assert.Equal("Buddy", ChatButtons()[0].playerName.Text);
				Assert.True(ChatButtons()[0].isPinned);
				Assert.True(ChatButtons()[0].chatButton.Press());
				game.Run(0.5f);
				Assert.EndsWith("): race me", FriendsPanel.instance.chatScrollList.GetComponentInChildren<ChatContainer>().containerText.PlainText);
			}
		}

		/// <summary>
		/// A finger put on the quick chat over the racer, held until the icons show, dragged up to the top emoticon and
		/// lifted; the emoticons then over the player, showing which one.
		/// </summary>
		static string[] QuickChatUp(TestGame game, Transform player)
		{
			Camera hud = HUD.instance.hudCamera;
			Vector2 p = hud.WorldToScreenPoint(RaceHUD.instance.playerQuickChat.transform.position);
			Input.SetTouches(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began, tapCount = 1 });
			game.Run(0.3f);
			Input.SetTouches(new Touch { fingerId = 0, position = p + new Vector2(0f, 150f), phase = TouchPhase.Moved });
			game.Run(0.1f);
			Input.SetTouches(new Touch { fingerId = 0, position = p + new Vector2(0f, 150f), phase = TouchPhase.Ended });
			game.Run(0.2f);
			List<string> shown = new List<string>();
			foreach (EmoticonScript e in Object.FindObjectsOfType<EmoticonScript>())
				if ((e.transform.position - (player.position + e.characterOffset)).magnitude < 0.01f) shown.Add(e.emoticonSprite.spriteName);
			return shown.ToArray();
		}

		[Fact]
		public void AQuickChatEmoticonShowsOverThePlayerAndAgainOnlyAfterItsCooldown()
		{
			using (TestGame game = new TestGame()) {
				game.StartAsNewPlayer();
				Assert.True(game.PlayFirstLevel(RaceState.Racing), "no race");
				// A bot's weapon would down the player, who then gets no emoticon.
				TestGame.StillBots();
				Transform player = RaceController.instance.localPlayerDirector.transform;

				// The top slot holds the first emoticon of the starting pack.
				Assert.Equal(new[] { "Happy" }, QuickChatUp(game, player));
				game.Run(2.5f);
				Assert.Empty(QuickChatUp(game, player));
				game.Run(2.5f);
				Assert.Equal(new[] { "Happy" }, QuickChatUp(game, player));
			}
		}
	}
}
