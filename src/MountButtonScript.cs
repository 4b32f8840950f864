/*
 * Runs the mount button's entrance and its press. MoveMountButtonIn parks the button at its out
 * position and starts a trail particle at the mount bar's star icon. Update then moves the trail
 * toward the button's in position over travelTime, places the button there at zero scale, scales
 * it up and fires the burst. Pressing the button during a race uses the mount. On stage 0 it also
 * releases the tutorial's jump block and removes the tutorial overlay.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class MountButtonScript : MonoBehaviour
{
	public tk2dButton mountButton;
	public tk2dSprite iconSprite;
	public ParticleSystem burstPS;
	public ParticleSystem trailPS;
	
	float startTime = 0;
	bool doTrailPS = false;
	float animationTime = 0.3f;
	
	Vector3 targetPosition = Vector3.zero;
	Vector3 startPosition = Vector3.zero;
	float travelTime = 0.5f;

	private void Start()
	{
		mountButton.viewCamera = HUD.instance.hudCamera;
		mountButton.ButtonDownEvent += MountPressedDownHandler;
	}

	private void Update () 
	{	
		
		// Progress is elapsed time over travelTime, e.g. 0.25 s of 0.5 gives 0.5. Past 1 the
		// arrival branch runs once, since it clears doTrailPS. Vector3.Slerp clamps the fraction
		// and arcs the trail around the world origin rather than moving it in a straight line.
		if ( doTrailPS == true )
		{
			//How far along the animation are we?
			float percentDone = (Time.time - startTime) / travelTime;
			
			//Is it time to explode?
			if ( percentDone > 1 )
			{
				doTrailPS = false;
				
				//Move the button to the position meant for immediately afterwards
				transform.position = GHTool.GetBakedPosition(gameObject, true );
				// Zero scale lets ScaleTo grow the button from nothing over animationTime.
				transform.localScale = Vector3.zero;
				
				//Do the scale to
				GHTool.StopAnimation( gameObject );
				GHTool.ScaleTo( gameObject, Vector3.one, animationTime );
				
				//Trigger the explosion 
				trailPS.enableEmission = false;
				burstPS.enableEmission = true;
				burstPS.Play();
			}
			
			//Set the trailps position
			trailPS.transform.position = Vector3.Slerp( startPosition, targetPosition, percentDone );
			
		}

	}
	
	public void MoveMountButtonIn()
	{
		//Start where we are
		transform.localScale = Vector3.one;
		// The button waits at its out position while the trail travels to its in position.
		transform.position = GHTool.GetBakedPosition( gameObject, false );
		targetPosition = GHTool.GetBakedPosition( gameObject, true );
		
		//Start where the bar is
		startPosition = RaceHUD.instance.mountBar.starIcon.transform.position;

        startTime = Time.time;

		trailPS.enableEmission = true;
		doTrailPS = true;		
	}
	
	public void MoveMountButtonOut()
	{
		trailPS.enableEmission = false;
		// Clearing the flag keeps a trail in flight from later snapping the button in.
		doTrailPS = false;
		transform.localScale = Vector3.one;
		transform.position = GHTool.GetBakedPosition( gameObject, false );
	}
	
	public void SetMountIcon( MonsterID mountID, int mountLevel )
	{
		string name = mountID.ToString();
		// Sprite names follow "MountIcon" + the enum's name + the level, so each mount and level
		// needs a matching sprite in the collection.
		iconSprite.spriteId = iconSprite.GetSpriteIdByName( "MountIcon" + name + mountLevel );		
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
	
	public void MountPressedDownHandler(tk2dButton iButton)
	{
        if ( RaceController.instance.currentRaceState == RaceState.Racing )
		{
            RaceController.instance.localPlayerDirector.UseMount( false );
            
            //Are we on the tutorialstage?
            if ( StageController.instance.currentSetStageID == 0 )
            {
                RaceController.instance.localPlayerDirector.UnBlockJump();
                
                if ( GetComponentInChildren<TutorialScreenScript>() )
                {
                    Destroy( GetComponentInChildren<TutorialScreenScript>().gameObject );
                }
                else
                {
                    // No overlay child exists yet, so wait 1.1 s and try once more.
                    StartCoroutine( DestroyOverlaySoon() );
                }
            }
		}
	}

    IEnumerator DestroyOverlaySoon()
    {
        yield return new WaitForSeconds(1.1f);
        if (GetComponentInChildren<TutorialScreenScript>())
        {
            Destroy(GetComponentInChildren<TutorialScreenScript>().gameObject);
        }
    }

}
