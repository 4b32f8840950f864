/*
 * Defines desert hazards and a reusable sprite animator. The clamp and slow hazards only set
 * default reaction values at Start, unless OverrideDefaultValues is set. The slow hazard also
 * plays an electrocution sound when used. The spike hazard runs an endless coroutine that moves
 * alternating blades in opposite directions. AnimatedHazard cycles its sprite through a list of
 * image names while the main camera is nearby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DesertClampHazard : Hazard
{
	private void Start()
	{
		if(!OverrideDefaultValues)
		{
			reactionID=ReactionID.InheritVelocity;
			respawnTime=1.5f;
		}
	}
}

public class DesertSlowHazard : SlowHazard
{
	private void Start()
	{
		if(!OverrideDefaultValues)
		{
			reactionID=SlowedReactionID.Electrocuted;
			slowedDuration=0.3f;
		}
	}
	
	public override void OnHazardUsed ()
	{
		// Two electrocution sounds are passed together as the candidate set for this one playback.
		SoundController.instance.PlaySound(new SoundEnum[2]{SoundEnum.Electrocution1,SoundEnum.Electrocution2}, gameObject);
	}
}

public class DesertSpikeHazard : Hazard
{
		public List<GameObject> blades;
		private bool moveUp;
		/// <summary>
		/// A travel of 1.6 equals the gap between startHigh (0.8) and startLow (-0.8), so one move
		/// carries a blade from one end to the other.
		/// </summary>
		private Vector3 moveDis=new Vector3(0, 1.6f, 0);
		private float moveSpeed=0.08f;
		private float startHigh=0.8f;
		private float startLow=-0.8f;
		
		public void Start()
		{
			if(!OverrideDefaultValues)
			{
				reactionID=ReactionID.InheritVelocity;
				respawnTime=1.7f;
			}
			
			//set blades here
			for(int i=0;i<blades.Count;i++)
			{
				// Even-indexed blades start high and odd-indexed blades start low, so neighbouring
				// blades are always at opposite ends.
				if(i%2==0)
				{
					Vector3 bladeNewPos=blades[i].transform.localPosition;
				
					bladeNewPos.y=startHigh;
			
					blades[i].transform.localPosition=bladeNewPos;
				}
				else
				{
					Vector3 bladeNewPos=blades[i].transform.localPosition;
				
					bladeNewPos.y=startLow;
			
					blades[i].transform.localPosition=bladeNewPos;
				}
			}
			moveUp=true;
			StartCoroutine(Attack());
		}
		private IEnumerator Attack()
		{
			int direction=1;
			while(true)
			{
				// direction flips the sign of every move: +1 while moveUp is true, -1 otherwise.
				if(!moveUp)direction=-1;
				else direction=1;
				
				for(int i=0;i<blades.Count;i++)
				{
					
						// Odd blades get the negated offset, so the two groups always move
						// opposite ways.
						if(i%2==0)GHTool.MoveBy(blades[i], (moveDis*direction), moveSpeed);
						else GHTool.MoveBy(blades[i], -(moveDis*direction), moveSpeed);
						
				}
				
				// The wait equals the value passed to MoveBy, so the next step starts only after
				// this one's time has passed.
				yield return new WaitForSeconds(moveSpeed);
				
				// After the wait, each blade is pinned to the endpoint for the current moveUp.
				// When moveUp is true, even blades go to startHigh and odd blades to startLow;
				// when it is false, the ends are swapped. The flag is then toggled for the next
				// pass.
				for(int i=0;i<blades.Count;i++)
				{
					Vector3 newPos =blades[i].transform.localPosition;
					if(!moveUp)
					{
						if(i%2==0)
						{
							newPos.y=startLow;
							blades[i].transform.localPosition=newPos;
						}
						else
						{
							newPos.y=startHigh;
							blades[i].transform.localPosition=newPos;
						}
					}
					else
					{
						if(i%2==0)
						{
							newPos.y=startHigh;
							blades[i].transform.localPosition=newPos;
						}
						else
						{
							newPos.y=startLow;
							blades[i].transform.localPosition=newPos;
						}
					}
				}
				moveUp=!moveUp;
			}	
		}
}

public class AnimatedHazard : Hazard
{
	public List<string> images;
	private Transform camTran;
	public float playSpeed=0.1f;
	public virtual void Start()
	{
		camTran=Camera.main.gameObject.transform;
		StartCoroutine(Animate());
	}
	
	private IEnumerator Animate()
	{
		while(true)
		{
			// Frames only advance when there are images and the camera is within 100 units
			// horizontally. Otherwise the else branch still yields, so the endless loop never runs
			// without waiting.
			if(images.Count>0 && Mathf.Abs(camTran.position.x-transform.position.x)<100)
			{
				// Each image stays up for playSpeed seconds. The full list plays before the
				// distance is checked again.
				foreach(string imageName in images)
				{
					GHTool.ChangeSprite(gameObject, imageName);
					yield return new WaitForSeconds(playSpeed);		
				}
			}
			else yield return new WaitForSeconds(playSpeed);
		}
	}
}
