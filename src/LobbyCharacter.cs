using UnityEngine;

/// <summary>
/// A racer waiting in the lobby, player or bot: its costume and name, and the quick chat
/// emoticons it plays.
/// </summary>
public class LobbyCharacter : MonoBehaviour
{
	public tk2dSprite characterSprite;
	public SpriteText nameText;

	public CharacterRaceInfo characterRaceInfo { get; private set; }
	public bool isBot { get; private set; }

	public void Initialize(CharacterRaceInfo iCharacterRaceInfo)
	{
		characterRaceInfo = iCharacterRaceInfo;
		isBot = iCharacterRaceInfo.isBot;
		nameText.Text = iCharacterRaceInfo.displayName;
		characterSprite.SetSprite(iCharacterRaceInfo.characterCustomization.ToString());
	}

	public void PlayEmoticon(Emoticon iEmoticon)
	{
		GameObject emoticonGO = EmoticonModel.instance.CreateEmoticon(iEmoticon);
		if (emoticonGO != null)
		{
			EmoticonScript emoticonScript = emoticonGO.GetComponent<EmoticonScript>();
			emoticonScript.SetCharacterToFollow(this);
			emoticonScript.PlayAnimation();
		}
	}
}
