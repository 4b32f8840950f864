using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A player's info, opened by PanelModel.CreatePlayerInfoPanel with the player's login name in
/// parameter1. The name is looked up on the server; the panel shows the player's name, avatar and
/// league points, and its Yes button adds the player as a friend (hidden for a friend and for the
/// player's own name). A name no player has closes the panel and tells the search panel
/// (AddFriendPanelScript) when it is open.
/// </summary>
public class PlayerInfoPanelScript : AlertPanelScript
{
	public const string PLAYER_NOT_FOUND = "PLAYER_NOT_FOUND";
	
	public tk2dSprite avatarSprite;
	
	private FriendsInfo playerInfo;
	
	protected override void Start()
	{
		base.Start();
		yesButton.gameObject.SetActive(false);
		ServerController.instance.GetPlayerInfo(parameter1 as string, PlayerFoundHandler, PlayerNotFoundHandler);
	}
	
	protected override void UpdateLanguage()
	{
		if (playerInfo == null)
		{
			return;
		}
		LocalizationModel loc = LocalizationModel.instance;
		loc.SetFont(title, LocalizationModel.GHFont.BayformanceShadow);
		loc.SetFont(description, LocalizationModel.GHFont.ConsolasBlue);
		loc.SetFont(yesButtonText, LocalizationModel.GHFont.Consolas);
		loc.SetFont(noButtonText, LocalizationModel.GHFont.Consolas);
		
		title.Text = playerInfo.playerName;
		description.Text = loc.GetLocalizedString("LEAGUE_POINTS") + ": " + playerInfo.playerLevel;
		yesButtonText.Text = loc.GetLocalizedString("ADD_FRIEND");
		noButtonText.Text = loc.GetLocalizedString("CLOSE");
	}
	
	private void PlayerFoundHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		playerInfo = new FriendsInfo(GHTool.GetStringFromDict("playerID", iResult));
		playerInfo.LoadInfo(iResult);
		
		avatarSprite.SetSprite("PlayerAvatar" + playerInfo.avatarID.ToString());
		yesButton.gameObject.SetActive(!playerInfo.isFriend && playerInfo.playerID != PlayerModel.instance.loginName);
		UpdateLanguage();
	}
	
	private void PlayerNotFoundHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		if (iErrorMessage == PLAYER_NOT_FOUND && AddFriendPanelScript.instance != null)
		{
			AddFriendPanelScript.instance.SetFriendNotFound();
		}
		HideAndDestroyPanel();
	}
	
	/// <summary>
	/// Adds the player as a friend; the friend then shows in the friends panel and on the map.
	/// </summary>
	protected override void YesButtonHandler(tk2dButton iButton)
	{
		base.YesButtonHandler(iButton);
		ServerController.instance.AddFriend(playerInfo.playerID, FriendAddedHandler);
	}
	
	private static void FriendAddedHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		FriendsInfo friend = FriendsModel.instance.LoadFriend(iResult);
		// Passed on as a status update, so the friends panel and the town show the new friend.
		ChatController.instance.FriendStatusUpdate(friend.playerID, friend.status, null);
		SaveModel.instance.SaveGame();
	}
}
