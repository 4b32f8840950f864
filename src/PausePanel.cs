/*
 * Pause panel with quit and cancel buttons, both acting on release. Quit logs the quit to
 * analytics and ends the dungeon run when the rule set is a set stage with a negative stage
 * number. It then quits the race and slides the panel out. Cancel only plays the tap sound and
 * slides the panel out.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
	public tk2dButton quitbutton;
	public tk2dButton cancelButton;
	public tk2dSprite iconSprite;
	
	
	
	private void Start()
	{
		quitbutton.viewCamera = HUD.instance.hudCamera;
		quitbutton.ButtonUpEvent += QuitButtonPressedHandler;
		
		cancelButton.viewCamera = HUD.instance.hudCamera;
		cancelButton.ButtonUpEvent += CancelButtonPressedHandler;
	}

	public void MoveButtonOut()
	{
		GHTool.StopAnimation( gameObject );
		GHTool.MoveOut( gameObject, true );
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
	
	public void QuitButtonPressedHandler(tk2dButton iButton)
	{		
		//sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );

        AnalyticsModel.instance.LogQuitRace(GameController.currentRaceSettings);
        // The null check comes first, so races without a rule set skip the dungeon test.
        if (RaceController.instance.currentRuleSet != null && RaceController.instance.currentRuleSet.setStage &&
            RaceController.instance.currentRuleSet.setStageNumber < 0)
        {
            DungeonModel.instance.EndDungeonRun();
        }

		RaceController.instance.QuitRace(true);
		MoveButtonOut();
	}
	
	public void CancelButtonPressedHandler(tk2dButton iButton)
	{
		//sound feedback for on every button!!!
		SoundController.instance.PlaySound( SoundEnum.TapButton1 );
		
		MoveButtonOut();
	}
}
