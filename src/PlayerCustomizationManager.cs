/*
 * Binds a tk2dButton, found on the same object if none is assigned, and sets its label. Pressing
 * it plays the tap sound and logs the press.
 */
using UnityEngine;

public class PlayerCustomizationManager : MonoBehaviour
{
	public tk2dButton button;
	public SpriteText displayName;

	// Use this for initialization
	void Start ()
	{
		if(button == null)
		{
			button = GetComponent<tk2dButton>();
			if(button == null)
			{
				Debug.LogError("Can't find button!");
			}
		}
		button.ButtonPressedEvent += ButtonPressHandler;
		displayName.Text = "Player Customizations";
	}

	void ButtonPressHandler (tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Debug.Log("PlayerCustomizationButtonPressed");
	}
}
