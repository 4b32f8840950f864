/*
 * Shows the local player's stars as a fill bar toward the mount threshold, with brief feedback
 * effects. PulsateIcon stretches the fill, turns it white and starts the icon pulse. Update then
 * eases each effect back frame by frame, while keeping the fill width at currentStars /
 * starsToUseMount. PlayCollectPS spawns a collect effect on the HUD.
 */
using UnityEngine;
using SimpleJSON;

public class MountBarScript : MonoBehaviour
{
	public tk2dSprite barFill;
	public GameObject starIcon;
	public GameObject collectPS;
	public Color barFillColor;
	protected CharacterDirector player;
	protected bool pulseGrow = false;
	protected float currentCount = 100;
	protected float pulsateSize = 1.2f;
	protected float pulseGrowRate = 3;
	protected float pulseRetractRate = 1;
	protected float barGrowSize = 1.5f;
	protected float barFillColorRate = 1;
	protected float barScaleRate = 4;
	
	private void Update()
	{
		//Make sure we have a hook to the player object
		if (player == null)
		{
			player = RaceController.instance.localPlayerDirector;
		}
		if (player == null)
		{
			return;
		}

		if ( player.currentStars != currentCount )
		{
			currentCount = player.currentStars;
			Vector3 barFillScale = barFill.transform.localScale;
			// E.g. 3 stars with starsToUseMount 5 gives 0.6; counts past the threshold clamp to a
			// full bar.
			barFillScale.x = currentCount / player.starsToUseMount;
			if ( barFillScale.x > 1 )
				barFillScale.x = 1;
			else if ( barFillScale.x < 0 )
				barFillScale.x = 0;
			barFill.transform.localScale = barFillScale;
		}
		
		if ( barFill.transform.localScale.y != 1 )
		{
			Vector3 barFillScale = barFill.transform.localScale;
			// From barGrowSize 1.5 at rate 4, the bar is back to height 1 after 0.125 s.
			barFillScale.y = barFill.transform.localScale.y - Time.deltaTime * barScaleRate;
			if ( barFillScale.y < 1 )
				barFillScale.y = 1;
			barFill.transform.localScale = barFillScale;
		}
		
		if ( pulseGrow == true )
		{
			// Rises at 3 per second to 1.2, which takes about 0.07 s; the else branch then shrinks
			// it at 1 per second back to 1 in 0.2 s.
			float scale = starIcon.transform.localScale.x + Time.deltaTime * pulseGrowRate;
			if ( scale > pulsateSize )
			{
				scale = pulsateSize;
				pulseGrow = false;
			}
			starIcon.transform.localScale = Vector3.one * scale;
		}
		else if ( starIcon.transform.localScale != Vector3.one )
		{
			float scale = starIcon.transform.localScale.x - Time.deltaTime * pulseRetractRate;
			if ( scale < 1 )
				scale = 1;
			starIcon.transform.localScale = Vector3.one * scale;
		}
		
		if ( barFill.color != barFillColor )
		{
			Color color = barFill.color;
			
			// Each channel drops by the same amount and stops at the target's value, so a fade
			// from white at rate 1 lasts at most 1 s; alpha is not touched.
			float change = barFillColorRate * Time.deltaTime;
			color.r -= change;
			color.g -= change;
			color.b -= change;
			if ( color.r < barFillColor.r )
				color.r = barFillColor.r;
			if ( color.g < barFillColor.g )
				color.g = barFillColor.g;
			if ( color.b < barFillColor.b )
				color.b = barFillColor.b;
			barFill.color = color;
		}
	}

	public void MoveMountBarIn()
	{
		GHTool.StopAnimation(gameObject);
		GHTool.MoveIn( gameObject );
	}
	
	public void MoveMountBarOut()
	{
		GHTool.StopAnimation(gameObject);
		GHTool.MoveOut( gameObject, true );
	}
	
	public void PulsateIcon()
	{
		pulseGrow = true;
		barFill.color = Color.white;
		Vector3 barFillScale = barFill.transform.localScale;
		barFillScale.y = barGrowSize;
		barFill.transform.localScale = barFillScale;
	}
	
	//Receives a position in world coordinates of the thing to collect and does the whole PS thing
	public void PlayCollectPS( Vector3 startPosition )
	{
		//Figure out where the starting position would be in screen coordinates
		Vector3 fromMainToStart = startPosition - MainCameraScript.instance.camera.transform.position;
		// Moves the item's offset from the main camera onto the HUD camera, so the effect spawns
		// at the matching spot in HUD space.
		Vector3 startPositionOnHud = HUD.instance.hudCamera.transform.position + fromMainToStart;
		Instantiate( collectPS, startPositionOnHud, Quaternion.identity );
	}
	
}
