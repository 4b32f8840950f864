/*
 * HUD friends button that opens the friends panel on its Friends tab and shows a badge with the
 * count of new chat notifications. It listens to ChatController for count changes and unsubscribes
 * when destroyed; hiding the button also hides the friends panel.
 */
using UnityEngine;

public class FriendsButtonScript : MonoBehaviour {
	
	public static FriendsButtonScript instance;
	
	public tk2dButton friendsButton;
	public GameObject newNotificationBox;
	
	void Awake()
	{
		instance = this;
		// Starts with the badge hidden until ChatController reports a count.
		SetNewNotificationNumber(0);
	}
	
	void Start()
	{
		ChatController.instance.onNewNotificationUpdated += NewNotificationUpdateHandler;
		// The press handler and view camera are wired only when the HUD camera and button exist.
		if(HUD.instance != null && HUD.instance.hudCamera != null && friendsButton != null)
		{
			friendsButton.ButtonPressedEvent += HandleFriendsButton;	
			friendsButton.viewCamera = HUD.instance.hudCamera;
		}
	}
	
	void OnDestroy()
	{
		// Removes the handler so ChatController does not call into a destroyed object.
		ChatController.instance.onNewNotificationUpdated -= NewNotificationUpdateHandler;
	}
	
	public void ShowFriendsButton()
	{
		GHTool.MoveIn(gameObject);
	}
	
	public void HideFriendsButton()
	{
		GHTool.MoveOut(gameObject, true);
		FriendsPanel.instance.Hide();
	}
	
	public void HandleFriendsButton(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Debug.Log ("friends button pressed");
		if(FriendsPanel.instance != null)
		{
			FriendsPanel.instance.MovePanelIn();
			FriendsPanel.instance.SelectTab(FriendsPanel.FriendsTabID.Friends);
		}
	}
	
	private void NewNotificationUpdateHandler(int newNotifications)
	{
		SetNewNotificationNumber(newNotifications);
	}
	
	private void SetNewNotificationNumber(int newNotifications)
	{
		// Zero or negative counts hide the badge; positive counts show it and write the number
		// into its first child SpriteText.
		if (newNotifications <= 0){
			if(newNotificationBox != null){
				newNotificationBox.SetActive(false);
			}
		}else{	
			if(newNotificationBox != null){
				newNotificationBox.SetActive(true);
				SpriteText newNotificationText = newNotificationBox.GetComponentInChildren<SpriteText>();
				if(newNotificationText != null){
					newNotificationText.Text = newNotifications.ToString();
				}
			}
		}
	}
}
