// Friends, chat and quick chat in the scene and prefab table: the friends panel's list items, the search
// and player info panels, the friends' map markers and their selector, the emoticon, and the HUD parts the editor set
// (the friends button's count badge, the quick chat's touch area).
using UnityEngine;

namespace Host
{
	public static class Friends
	{
		/// <summary>Registers the prefabs and sets the HUD's friends and quick chat parts; called as the HUD is built.</summary>
		public static void Build(Transform hud)
		{
			Engine.RegisterPrefab("Prefabs/FriendsChatButtonPrefab", root => {
				root.AddComponent<UIListItemContainer>();
				root.AddComponent<FriendsChatButton>();
			});
			Engine.RegisterPrefab("Prefabs/ChatContainerPrefab", root => {
				root.AddComponent<UIListItemContainer>();
				root.AddComponent<ChatContainer>();
			});
			Engine.RegisterPrefab("Prefabs/AddFriendPanelPrefab", root => {
				AddFriendPanelScript panel = root.AddComponent<AddFriendPanelScript>();
				// The panel stays open while the name is looked up; its description, hidden, says that no player has it.
				panel.pressButtonDestroyPanel = false;
				panel.description = Scenes.Part<SpriteText>(root.transform, "description");
				panel.description.Text = LocalizationModel.instance.GetLocalizedString("PLAYER_NOT_FOUND");
				panel.description.gameObject.SetActive(false);
			});
			Engine.RegisterPrefab("Prefabs/PlayerInfoPanel", root => root.AddComponent<PlayerInfoPanelScript>());
			// The marker is its own button; the selector finds markers by the name of their collider's object.
			Engine.RegisterPrefab("Prefabs/FriendIconPrefab", root => {
				root.AddComponent<BoxCollider>();
				root.AddComponent<FriendIconScript>().iconButton = root.AddComponent<tk2dButton>();
			});
			Engine.RegisterPrefab("Prefabs/FriendIconSelector", root => root.AddComponent<FriendIconSelector>());
			Engine.RegisterPrefab("Prefabs/EmoticonPrefab", root => root.AddComponent<EmoticonScript>());

			FriendsButtonScript friendsButton = hud.Find("FriendsButton").GetComponent<FriendsButtonScript>();
			friendsButton.newNotificationBox = Scenes.Child(friendsButton.transform, "newNotificationBox");
			Scenes.Part<SpriteText>(friendsButton.newNotificationBox.transform, "newNotificationText");
			// The quick chat opens on a touch inside its box, which follows the racer; a trigger, so the racers it is
			// drawn over do not run into it.
			BoxCollider quickChatBox = hud.Find("RaceHUD/PlayerQuickChat").gameObject.AddComponent<BoxCollider>();
			quickChatBox.size = new Vector3(3f, 3f, 1f);
			quickChatBox.isTrigger = true;
		}
	}
}
