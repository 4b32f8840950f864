/*
 * Shows the player's name, avatar and league progress on a tappable icon, and passes presses on it
 * to the map. Start subscribes to AccountController's account-info delegate, and that delegate
 * re-runs UpdateIcon. OnDestroy removes the subscription so the static delegate stops calling this
 * component once it is destroyed. UpdateIcon chooses between the Facebook picture and a numbered
 * avatar sprite, then sizes the name background to fit the text.
 */
using UnityEngine;

public class CharacterIconScript : MonoBehaviour {
	public GameObject facebookPicture;
	public tk2dSprite avatarSprite;
	public tk2dSprite leagueIconSprite;
	public SpriteText conquerText;
	public tk2dSlicedSprite nameBGSprite;
	public SpriteText nameText;
	public tk2dButton characterButton;

	protected void Start()
	{
		AccountController.accountInfoUpdatedDelegate += AccountInfoUpdatedHandler;

		// Allow for null character button
		if (characterButton != null)
		{
			characterButton.viewCamera = Camera.main;
			characterButton.ButtonPressedEvent += HandleCharacterButtonPressedEvent;
			characterButton.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(ButtonDownHandler);
			characterButton.ButtonUpEvent += new tk2dButton.ButtonHandlerDelegate(ButtonUpHandler);
		}
	}

	private void HandleCharacterButtonPressedEvent (tk2dButton source)
	{
		Map.instance.ShowCurrentRace(true, false, 0);
	}

	protected void OnDestroy()
	{
		AccountController.accountInfoUpdatedDelegate -= AccountInfoUpdatedHandler;
	}

	protected void AccountInfoUpdatedHandler(Object info)
	{
		UpdateIcon();
	}

	public void UpdateIcon()
	{
		nameText.Text = PlayerModel.instance.displayName;
		int avatarID = PlayerModel.instance.avatarID;
		// An avatarID of 0 shows the Facebook profile picture. Any other value picks a sprite by
		// name, so 3 selects "PlayerAvatar3".
		if (avatarID == 0)
		{
			facebookPicture.renderer.material.mainTexture = FacebookModel.instance.profilePicture;
			facebookPicture.SetActive(true);
			avatarSprite.gameObject.SetActive(false);
		}
		else
		{
			avatarSprite.spriteId = avatarSprite.GetSpriteIdByName("PlayerAvatar"+avatarID);
			avatarSprite.gameObject.SetActive(true);
			facebookPicture.SetActive(false);
		}
		float smallcharwidth = 36;
		float padder = 25;
		nameText.Text = PlayerModel.instance.displayName;
		// The width is TotalWidth*36+25, with a floor of 100. A TotalWidth of 2 gives 97, which is
		// raised to 100; a TotalWidth of 3 gives 133.
		float width = nameText.TotalWidth*smallcharwidth+padder;
		if (width<100)
		{
			width = 100;
		}
		nameBGSprite.dimensions = new Vector3(width, 32, 0);
	}
	
	public void UpdateLeaguePoints()
	{
		PlayerModel player = PlayerModel.instance;
		// At 1500 or more points the raw total is shown. Below that, the display is the stage
		// progress out of 10.
		if(player.leaguePoints>=1500)
		{
			conquerText.Text = player.leaguePoints+"";
		}else{
			int progress = player.GetCurrentStageProgress();
			conquerText.Text = progress +"/10";
		}
	}
	private void ButtonDownHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Map.instance.HandleButtonDown();
	}
	
	private void ButtonUpHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Map.instance.HandleButtonUp();
	}
}
