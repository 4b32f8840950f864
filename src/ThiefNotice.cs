/*
 * Keeps a map button in view only while the game is on the map and at least one thief exists, and
 * moves it out otherwise; tapping it asks the map to show the next thief. Start stores the single
 * static instance that Show and Hide use, so neither works before Start has run.
 */
using UnityEngine;

public class ThiefNotice : MonoBehaviour 
{
	public tk2dButton button;
	
	protected static ThiefNotice instance;

	/*##################################### UNITY EVENT METHODS ######################################*/	

	void Start()
	{
		instance = this;
		
		button.viewCamera = HUD.instance.hudCamera;
		button.ButtonPressedEvent += ButtonHandler;
		
		GameController.gameStateChangedDelegate += GameStateChangedHandler;
		
		// Set initial position
		Hide();
	}
	
	private void GameStateChangedHandler(GameState state)
	{
		if (state == GameState.Map && ThiefModel.allThieves != null && ThiefModel.allThieves.Count > 0)
			Show();
		else
			Hide();
	}
	
	public static void Show()
	{
		instance.transform.position = GHTool.GetBakedPosition(instance.gameObject, true);
	}
	
	public static void Hide()
	{
		instance.transform.position = GHTool.GetBakedPosition(instance.gameObject, false);
	}
	
	protected virtual void ButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Map.instance.ShowNextThief();
	}
}
