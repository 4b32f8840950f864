/*
 * Displays the player's name, league points and avatar on a HUD button, and opens an account panel
 * when the button is tapped. Start points the button at the HUD camera and subscribes to
 * account-info and currency updates. Each update re-reads PlayerModel and redraws the panel. The
 * panel is only drawn when one of these events fires, not at Start.
 */
using UnityEngine;

public class PlayerInfoButtonScript : MonoBehaviour {	
	public SpriteText UsernameText;
	public SpriteText LeaguePointsText;
	public tk2dSprite avatarSprite;
	public GameObject facebookSprite;
	public tk2dButton button;
	
	public string panelAccountCreateTitle = "ACCOUNT CREATION";
	public string panelAccountCreateDescription = "Create an account?";
	
	protected void Start() {
		button.viewCamera = HUD.instance.hudCamera;
		button.ButtonPressedEvent += ButtonHandler;
		AccountController.accountInfoUpdatedDelegate += AccountInfoUpdatedHandler;
		PlayerModel.instance.playerCurrencyUpdateDelegate+=PlayerCurrencyUpdateHandler;
	}
	
	protected void UpdatePanel() {
		// Without a username label the whole redraw is skipped, including points and avatar.
		if(UsernameText == null) return;
		
		if(PlayerModel.instance.displayName==null) {		
			UsernameText.Text = string.Empty;
		} else {
			UsernameText.Text = PlayerModel.instance.displayName;
		}
		LeaguePointsText.Text = PlayerModel.instance.leaguePoints.ToString();
		// A negative avatarID matches neither branch, so both sprites keep their previous state.
		if(PlayerModel.instance.avatarID==0) { // linked to FB
			facebookSprite.SetActive(true);
			avatarSprite.gameObject.SetActive(false);
			facebookSprite.renderer.material.mainTexture = FacebookModel.instance.profilePicture;
		} else if(PlayerModel.instance.avatarID>0) { // we have made a choice to use some avatar		
			facebookSprite.SetActive(false);
			avatarSprite.gameObject.SetActive(true);
			// The sprite name is built from the ID, so avatarID 3 selects "PlayerAvatar3".
			avatarSprite.spriteId = avatarSprite.GetSpriteIdByName("PlayerAvatar" + (PlayerModel.instance.avatarID));
		}
	}
	
	protected void ButtonHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		HandleAccountButtonPressed();
	}
	
	/// <summary>
	/// Temporary accounts get the account-creation panel and all others get settings.
	/// </summary>
	public static void HandleAccountButtonPressed() {		
		if(PlayerModel.instance.isTempAccount) {
			PanelModel.instance.CreateTempAccountPanel();
		} else {
			PanelModel.instance.CreateAccountSettingsPanel();
		}
	}
	
	protected void AccountInfoUpdatedHandler(Object info) {
		UpdatePanel();
	}
	
	protected void PlayerCurrencyUpdateHandler(bool currencyUpdateWait)
	{
		UpdatePanel();
	}
	
	/// <summary>
	/// Unsubscribing here stops the static delegate from keeping this destroyed object alive and
	/// calling UpdatePanel on it.
	/// </summary>
	private void OnDestroy() {
		AccountController.accountInfoUpdatedDelegate -= AccountInfoUpdatedHandler;		
		PlayerModel.instance.playerCurrencyUpdateDelegate-=PlayerCurrencyUpdateHandler;
	}
}
