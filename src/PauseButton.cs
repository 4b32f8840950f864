/*
 * HUD pause button that slides in and out and, when released, plays a tap sound and slides the
 * pause panel in. Sliding the button out also slides the panel out. ToggleButtonUseState shows the
 * icon white when usable, or half-transparent gray otherwise.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public tk2dButton button;
	public tk2dSprite iconSprite;
	public PausePanel pausePanel;
	
	
	private void Start()
	{
		button.viewCamera = HUD.instance.hudCamera;
		button.ButtonUpEvent += ButtonPressedHandler;
	}

	public void MoveButtonOut()
	{
		GHTool.StopAnimation( gameObject );
		GHTool.MoveOut( gameObject, true );
		pausePanel.MoveButtonOut();
	}
	
	public void MoveButtonIn()
	{
		GHTool.StopAnimation( gameObject );
		GHTool.MoveIn( gameObject );
	}
	
	public void ToggleButtonUseState( bool isUseable )
	{
		if ( isUseable == true )
		{
			iconSprite.color = Color.white;	
		}
		else
		{
			Color dimmedColor = Color.gray;
			dimmedColor.a = 0.5f;
			iconSprite.color = dimmedColor;
		}
	}
	
	public void ButtonPressedHandler(tk2dButton iButton)
	{		
		//sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		
		pausePanel.MoveButtonIn();
		
	}
}
