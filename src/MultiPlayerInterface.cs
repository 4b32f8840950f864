/*
 * Drives the multiplayer menu's three buttons. Awake publishes the instance, and Start hooks up
 * handlers that each play a tap sound and then ask GameController to start a public game, start a
 * friendly game with a null argument, or return to the map. Hide and Show switch all three button
 * objects off or on together.
 */
using UnityEngine;

public class MultiPlayerInterface : MonoBehaviour {
	public static MultiPlayerInterface instance;
	
	public tk2dButton playButton;
	public tk2dButton friendsButton;
	public tk2dButton backButton;

	private void Awake(){
		// The static instance points at whichever copy ran Awake last.
		instance = this;
	}

	// Use this for initialization
	private void Start () {
		playButton.ButtonPressedEvent += HandlePlayButton;
		backButton.ButtonPressedEvent += HandleBackButton;
		friendsButton.ButtonPressedEvent += HandleFriendsButton;
	}
	
	public void HandlePlayButton(tk2dButton sender){
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameController.instance.PlayPublicGame();
	}

	public void HandleFriendsButton(tk2dButton sender){
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameController.instance.PlayFriendlyGame(null);
	}
	
	public void HandleBackButton(tk2dButton sender) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameController.instance.SwitchTo(GameState.Map);
	}

	public void Hide() {
		backButton.gameObject.SetActive(false);
		playButton.gameObject.SetActive(false);
		friendsButton.gameObject.SetActive(false);
	}

	public void Show() {
		backButton.gameObject.SetActive(true);
		playButton.gameObject.SetActive(true);
		friendsButton.gameObject.SetActive(true);
	}
}
