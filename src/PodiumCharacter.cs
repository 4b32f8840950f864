using System.Collections;
using UnityEngine;

/// <summary>
/// Podium entry showing a racer's name and level; tapping it opens that player's info panel.
/// </summary>
public class PodiumCharacter : MonoBehaviour
{
	public GameObject playerIDBox;
	public SpriteText playerIDText;
    public SpriteText debugText;
	public SpriteText playerLevelText;
	
	public tk2dSprite playerAvatar;
		
	public tk2dButton characterButton;
    
	public GameObject facebookPicture; // Put the public gameobject containing the click-in-able picture.
	
	public SpriteText waitingText;
	private CharacterRaceInfo characterRaceInfo;
	public float buttonRefreshTime = 1f;
	
	// ACCESSOR / MUTATOR / INITIALIZATION METHODS
	public string playerName { get; private set; }
	public int playerLevel { get; private set; }
	public int avatarID { get; private set; }
	public string facebookID { get; private set; }
	
	
	// PLAYER & RACE SETTINGS
	public void Initialize (CharacterRaceInfo _characterRaceInfo)
	{
		characterRaceInfo = _characterRaceInfo;
		
		playerName = characterRaceInfo.displayName;
		// The level shown is the league points value.
		playerLevel = characterRaceInfo.leaguePoints;
		avatarID = characterRaceInfo.avatarID;
		facebookID = characterRaceInfo.facebookID;
		
		// Unsubscribed in OnDestroy, so Initialize should run only once per instance or the
		// handler fires twice.
		characterButton.ButtonPressedEvent += PlayerButtonPressedHandler;
		
		StartCoroutine(SetUpCharacterSoon());
	}
	
	private IEnumerator SetUpCharacterSoon()
	{
		// Setup waits one second after Initialize before showing the name box and button.
		yield return new WaitForSeconds(1f);
		SetUpCharacter();
	} 

	public void SetUpCharacter()
	{
		// Turn on the playerIDBox which will give character its shape if it is a real human and not an AI character.
		if(playerIDBox != null)
		{
			playerIDBox.SetActive(true);
			
			if(playerIDText != null)
			{
                LocalizationModel.instance.SetFont(playerIDText, LocalizationModel.GHFont.ConsolasWhiteOutline, false);
				playerIDText.Text = playerName;
			}
			if(playerLevelText != null)
			{
				playerLevelText.Text = playerLevel.ToString();
			}
            if(debugText != null && GameModel.isTestMode && characterRaceInfo.isShadowData)
            {
                debugText.Text = ".";
            }
		}
		// The button is enabled for everyone, then hidden again for the local player.
		characterButton.gameObject.SetActive(true);
		if(characterRaceInfo.loginName.Equals(PlayerModel.instance.loginName))
		{
			// Turn off the characterButton which will stop the players from viewing your status bar if you are clicking on yourself.
			characterButton.gameObject.SetActive(false);
		}
	}
	
	private void PlayerButtonPressedHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
        // A bot that is not shadow data has no profile to open, so the tap only plays the sound.
        if(characterRaceInfo.isBot && !characterRaceInfo.isShadowData)
        {
            //do nothing (return, dont open up the player stats panel, since this is lobby npc)
        }
        else
        {
            // The panel is looked up by the shown name in lowercase, so it depends on playerIDText
            // having been filled by SetUpCharacter.
            PanelModel.instance.CreatePlayerInfoPanel(playerIDText.text.ToLower());
	        StartCoroutine(DoWorkingText());
        }
	}
	
	/// <summary>
	/// Half-second dot animation shown while the info panel loads, ending with the text cleared.
	/// </summary>
	private IEnumerator DoWorkingText()
	{
		waitingText.Text = ".";
		yield return new WaitForSeconds(0.1f);
		waitingText.Text = "..";
		yield return new WaitForSeconds(0.1f);
		waitingText.Text = "...";
		yield return new WaitForSeconds(0.1f);
		waitingText.Text = "....";
		yield return new WaitForSeconds(0.1f);
		waitingText.Text = ".....";
		yield return new WaitForSeconds(0.1f);
		waitingText.Text = string.Empty;
	}

    void OnDestroy()
	{
		// Remove any events you may have.
		characterButton.ButtonPressedEvent -= PlayerButtonPressedHandler;
	}
}
