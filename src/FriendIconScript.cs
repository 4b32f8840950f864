using UnityEngine;

/// <summary>
/// A friend's marker on the map (the FriendIconPrefab): the friend's avatar and name. Tapping it
/// hands it to FriendIconSelector, which fans out overlapping markers or opens the friend's info.
/// friendInfo is set by whoever places the marker, before its first frame.
/// </summary>
public class FriendIconScript : MonoBehaviour
{
	public tk2dButton iconButton;
	public tk2dSprite avatarSprite;
	public SpriteText nameText;
	
	public FriendsInfo friendInfo;
	
	void Start()
	{
		iconButton.viewCamera = Camera.main;
		iconButton.ButtonPressedEvent += IconButtonHandler;
		
		if (friendInfo != null)
		{
			nameText.Text = friendInfo.playerName;
			avatarSprite.SetSprite("PlayerAvatar" + friendInfo.avatarID.ToString());
		}
	}
	
	public void SetNameVisible(bool iVisible)
	{
		nameText.gameObject.SetActive(iVisible);
	}
	
	private void IconButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		FriendIconSelector.SelectFriend(this);
	}
}
