using UnityEngine;

public class FriendsChatButton : MonoBehaviour 
{
	public tk2dButton 			chatButton;
	
	public tk2dSprite 			playerAvatar;
	public SpriteText 			playerName;
	public tk2dSlicedSprite		nameBGSprite;

	public GameObject 			facebookPicture;
	public GameObject 			pinImage;
	public GameObject 			exclamation;
	
	/// <summary>
	/// Seconds the button must be held for release to toggle the pin.
	/// </summary>
	public float				pinTime = 2f;
	
	public bool					isPinned
	{
		get;
		private set;
	}
	
	public FriendsInfo			buttonFriend
	{
		get;
		private set;
	}
	
	// button up/down tracking
	private bool				buttonDown;
	private float				buttonDownTimer;

	// Use this for initialization
	void Start() 
	{
		// Without a HUD camera no handlers are attached, so the button never reacts.
		if (HUD.instance != null && HUD.instance.hudCamera != null)
		{
			// set up chat button event handlers
			chatButton.viewCamera = HUD.instance.hudCamera;
			
			chatButton.ButtonPressedEvent += ChatButtonPressedHandler;
			chatButton.ButtonDownEvent += ChatButtonDownHandler;
			chatButton.ButtonUpEvent += ChatButtonUpHandler;
		}
	}
	
	void Update()
	{
		// button is being held down
		if (buttonDown)
		{
			buttonDownTimer += Time.deltaTime;
		}
	}
	
	public void SetButtonToFriend(FriendsInfo newFriend)
	{
		SetButtonToFriend(newFriend, false);
	}
	
	public void SetButtonToFriend(FriendsInfo newFriend, bool isPinned)
	{
		buttonFriend = newFriend;
		this.isPinned = isPinned;
		
		// activate pin if button is pinned
		if (pinImage != null)
		{
			pinImage.SetActive(this.isPinned);
		}
		
		UpdateButton();
	}
	
	public void UpdateButton()
	{
		if (buttonFriend == null)
		{
			return;
		}
		
		// calculate pixel size
		float pixelSize = 57;
		float spacing = 10f;
		
		playerName.Text = buttonFriend.playerName;
		// Text width times 57 plus 10 of padding, floored at 100: a width of 1 gives 67, so 100 is
		// used.
		float dimensionsX = playerName.TotalWidth * pixelSize + spacing;
		if (dimensionsX < 100)
		{
			dimensionsX = 100; // minimum button width
		}
		nameBGSprite.dimensions = new Vector3(dimensionsX, 40);
		
		// activate exclamation point if there are new chats
		if (exclamation != null)
		{
			exclamation.SetActive(buttonFriend.newChat);
		}
		
		// update picture
		if (buttonFriend.facebookID != null && buttonFriend.avatarID == 0)
		{
			// set fb mask visible, default avatar invisible
			facebookPicture.SetActive(true);
			playerAvatar.gameObject.SetActive(false);
			
			// load profile picture
			StartCoroutine(FacebookModel.instance.GetFBPic(buttonFriend.facebookID, 
			                                               facebookPicture, 
			                                               buttonFriend.isFriend));
		}
		else
		{
			// set default avatar visible, fb mask invisible
			facebookPicture.SetActive(false);
			playerAvatar.gameObject.SetActive(true);
			
			// set sprite to avatar
			playerAvatar.spriteId = playerAvatar.GetSpriteIdByName("PlayerAvatar" + buttonFriend.avatarID.ToString());
		}
	}
	
	public void PinChatButton()
	{
		// Toggles, so a second long press unpins.
		isPinned = !isPinned;
		if (isPinned)
		{
			FriendsPanel.instance.PinButton(buttonFriend);
		}
		else
		{
			FriendsPanel.instance.UnpinButton(buttonFriend);
		}
		
		// disable/enable pin image
		if (pinImage != null)
		{
			pinImage.SetActive(isPinned);
		}
	}
	
	private void ChatButtonPressedHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		FriendsPanel.instance.SelectTab(buttonFriend.playerID);
	}
	
	private void ChatButtonDownHandler(tk2dButton sender)
	{
		buttonDownTimer = 0f;
		buttonDown = true;
	}
	
	private void ChatButtonUpHandler(tk2dButton sender)
	{
		buttonDown = false;
		// A long press toggles the pin on release; the pressed handler still runs separately.
		if (buttonDownTimer >= pinTime)
		{
			PinChatButton();
		}
	}
}
