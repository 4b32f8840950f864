/*
 * Shows the next-race button only while the game is in the Map state, by moving it between its two
 * baked positions. On press it plays a tap sound and shows the current race on the map.
 */
using UnityEngine;

public class NextRaceButton : MonoBehaviour
	{
		public tk2dButton button;

		private void Start()
		{
			button.viewCamera = HUD.instance.hudCamera;
			button.ButtonPressedEvent += ButtonHandler;
			
			GameController.gameStateChangedDelegate += GameStateChangedHandler;
			Hide();
		}

		private void OnDestroy()
		{
			// Unhooks the static delegate so it no longer calls into this destroyed object.
			GameController.gameStateChangedDelegate -= GameStateChangedHandler;
		}

		private void GameStateChangedHandler(GameState state)
		{
			if(state == GameState.Map)
				Show();
			else
				Hide();
		}
		
		public void Show()
		{
			transform.position = GHTool.GetBakedPosition(gameObject, true );
		}
		
		public void Hide()
		{
			transform.position = GHTool.GetBakedPosition(gameObject, false );
		}

		protected virtual void ButtonHandler(tk2dButton iButton)
		{
			SoundController.instance.PlaySound(SoundEnum.TapButton1);
		    Map.instance.ShowCurrentRace(true, true, 0.2f );
	}
}
