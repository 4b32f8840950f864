/*
 * Drives a racer's sprite animations each LateUpdate and smooths where networked copies are drawn.
 * While the race is Racing or PostRace, MainRaceUpdate runs four passes in a fixed order. The
 * first picks run and jump animations by comparing grounded status and velocity with the previous
 * frame. The others set the mounted pose, blink the sprite's alpha during invincibility, and track
 * held weapons, which can swap plain animations for their weapon versions. The sprite must be
 * given through SetCharacterSprite before Start, which reads its default tick rate to set the
 * playback-rate bounds. On the owning client the center point is pinned to its starting local
 * offset; on other clients it is held at its last world position, eased back toward that offset,
 * or snapped there when the gap stays too large.
 */
using UnityEngine;
using System.Collections.Generic;


public class CharacterAnimationController : Photon.MonoBehaviour
{
	/// <summary>
	/// Assigned only through SetCharacterSprite; Start and all four update passes dereference it,
	/// so it must be set before Start runs.
	/// </summary>
	public CharacterLWFSprite characterLWFSprite { get; private set; }
	public CharacterDirector characterDirector{ get; private set; }
	public CharacterState characterState{ get; private set; }
	
	/// <summary>
	/// True while the invincibility blink is running; lets UpdateDeathAndRespawnAnimation restore
	/// alpha once, on the frame the timer runs out.
	/// </summary>
	protected bool isPlayingRespawningAnimation = false;
	
	/// <summary>
	/// Makes the podium animation start only once per arrival at the podium position; cleared
	/// whenever the character is anywhere else.
	/// </summary>
	protected bool playedPodiumAnimation = false;
	
	/// <summary>
	/// Changed only by SetHoldingWeaponAnimation; selects the weapon version of each run and jump
	/// animation.
	/// </summary>
	public bool isHoldingWeapon { get; private set; }
	/// <summary>
	/// Weapon objects posed onto the sprite's held-weapon point each frame; entries whose object
	/// has been destroyed are removed in UpdateTrackedWeapon.
	/// </summary>
	public List<TrackedWeapon> trackedWeaponList{ get; private set; }
	
	/// <summary>
	/// Fetched from the director's mount animation the first mounted frame it is found, then kept.
	/// </summary>
	protected MountLWFSprite mountLWFSprite = null;
	/// <summary>
	/// Cached the first time the sprite has a renderer and reused by the alpha blink.
	/// </summary>
	protected Material spriteMaterial = null;
	
	/// <summary>
	/// Playback-rate bounds; Start sets them to half and twice the sprite's default tick, and
	/// SetAnimationTick and ResetAnimationTick recompute them.
	/// </summary>
	protected float defaultTickRate = 0f;
	protected float maxTickRate = 0f;
	protected float minTickRate = 0f;
	
	/// <summary>
	/// The crest animation starts on the frame vertical velocity drops from above this value to at
	/// or below it.
	/// </summary>
	protected float velocityToTriggerJumpCrestAnimation = 20f;
	
	public GameObject centerPoint;
	/// <summary>
	/// Detached from its parent in Start so it stays where it was played; OnDestroy destroys it
	/// separately for that reason.
	/// </summary>
	public tk2dSpriteAnimator swoosh;
	protected Vector3 swooshOffset = Vector3.zero;
	/// <summary>
	/// Previous-frame values used to detect take-off, double jump, crest and landing; updated at
	/// the end of UpdateMovementAnimation, including on its early return.
	/// </summary>
	protected Vector3 velocityLastFrame = Vector3.zero;
	protected bool groundedLastFrame = true;
	
	/// <summary>
	/// Sign of the alpha change during the blink: 1 raises alpha, -1 lowers it.
	/// </summary>
	protected float fadingOut = 1f;
	/// <summary>
	/// Alpha moves between 0.4 and 1 at 3 units per second, so each sweep takes 0.6 / 3 = 0.2
	/// seconds.
	/// </summary>
	protected float spriteAlphaMin = 0.4f;
	protected float spriteFadeSpeed = 3f;
	
	protected bool isProxyCharacter = false;
	  /// <summary>
	  /// On non-owned copies the center point is put back at this world position each frame, so
	  /// movement of its parent shows up as a gap in local offset that is then eased out.
	  /// </summary>
	  protected Vector3 lastWorldPositionWhileInterpolating;
	  protected Vector3 localPositionAtStart;
	
	  /// <summary>
	  /// Compared against the squared gap, so a local offset more than 25 units from the start
	  /// counts as teleport distance.
	  /// </summary>
	  protected float posDifToTeleport = 25;
	protected int framesAtTeleportDistance = 0;
	  /// <summary>
	  /// The snap happens when the count of consecutive distant frames exceeds 5, that is on the
	  /// sixth such frame.
	  /// </summary>
	  protected int framesToCauseTeleport = 5;
	
	/// <summary>
	/// Pairs a weapon object with whether holding it should switch the character to weapon
	/// animations; the one-argument constructor sets that flag to true.
	/// </summary>
	public struct TrackedWeapon
	{
		public GameObject trackedWeapon;
		public bool needAnimation;
		
		public TrackedWeapon(GameObject trackedWeapon)
		{
			this.trackedWeapon = trackedWeapon;
            needAnimation = true;
		}
		
		public TrackedWeapon(GameObject trackedWeapon, bool needAnimation)
		{
			this.trackedWeapon = trackedWeapon;
			this.needAnimation = needAnimation;
		}
	};
	
	/// <summary>
	/// Runs before any Start, so the weapon list exists by the time Start and the update passes
	/// read it.
	/// </summary>
	protected virtual void Awake()
	{
		characterDirector = GetComponent<CharacterDirector>();
		characterState = GetComponent<CharacterState>();
		
		trackedWeaponList = new List<TrackedWeapon>();
		isHoldingWeapon = false;
	}
	
	protected void Start()
	{
        // This starting local offset is the target that owning and non-owning clients both return
        // the center point to.
        localPositionAtStart = centerPoint.transform.localPosition;
        defaultTickRate = characterLWFSprite.GetDefaultTick();
		maxTickRate = defaultTickRate * 2f;
		minTickRate = defaultTickRate * 0.5f;
		
		characterDirector.characterDismountedDelegate += CharacterDismountedHandler;
        // The offset is recorded while the swoosh is still a child; PlaySwoosh re-applies it to
        // the character's current position after detachment.
        swooshOffset = swoosh.transform.position - transform.position;
        swoosh.gameObject.transform.parent = null;
    }
	
	protected void OnDestroy()
	{
		if(spriteMaterial != null)
		{
			spriteMaterial.color = Color.gray;
		}
		
		if(characterDirector != null)
		{
			// Unsubscribes so the director stops calling into this destroyed component.
			characterDirector.characterDismountedDelegate -= CharacterDismountedHandler;
		}

        if (swoosh != null)
        {
            Destroy(swoosh.gameObject);
        }

		characterLWFSprite= null;
		characterDirector = null;
		characterState = null;
		mountLWFSprite = null;
		trackedWeaponList = null;
        swoosh = null;
	}
	
	/// <summary>
	/// Subscribed in Start; undoes the offset and rotation that UpdateMountedAnimation applied to
	/// place the sprite on the mount.
	/// </summary>
	protected void CharacterDismountedHandler(CharacterDirector character)
	{
		//reset the position and rotation of the characterLWFSprite and set the animation to run
		characterLWFSprite.transform.localPosition = Vector3.zero;
		characterLWFSprite.transform.localRotation = Quaternion.identity;
		characterLWFSprite.PlayAnimation(CharacterAnimations.Run, true);
	}
	
	protected virtual void LateUpdate()
	{
		MainRaceUpdate();
		
		if(photonView.isMine)
		{
			//we don't want any movement from doing this by default
			if( centerPoint.transform.localPosition != localPositionAtStart )
			{
				centerPoint.transform.localPosition = localPositionAtStart;
			}
		}
		else
		{
		      // Non-owned copy: the held world position is restored first, then the drift of the
		      // local offset from its start decides between easing and snapping.
		      centerPoint.transform.position = lastWorldPositionWhileInterpolating;

		    // posDif points from the current local offset back to the start; e.g. start (0,1,0)
		    // and current (-3,1,0) give (3,0,0), well inside 25 units.
		    Vector3 posDif = localPositionAtStart - centerPoint.transform.localPosition;
		    if( posDif.sqrMagnitude > (posDifToTeleport * posDifToTeleport) )
		    {
		      framesAtTeleportDistance++;

		      // Only snaps after the gap lasts several frames. The snap itself resets the counter
		      // and the saved world position.
		      if(framesAtTeleportDistance > framesToCauseTeleport)
		      {
		    	DoTeleport();
		      }
		    }
		    else
		    {
		      InterpolateToTargetPosition(posDif);
		      // Any frame within range clears the count, so only an unbroken run of distant frames
		      // triggers a snap.
		      framesAtTeleportDistance = 0;
		    }
		  }
	}
	
	/// <summary>
	/// Moves the center point by a fraction of the remaining gap and saves the resulting world
	/// position for the next frame.
	/// </summary>
	private void InterpolateToTargetPosition(Vector3 posDif)
	{
      centerPoint.transform.position = lastWorldPositionWhileInterpolating;

      // At 60 fps deltaTime is about 0.0167, giving fractions of about 0.25 horizontally and 0.13
      // vertically; the clamp keeps a long frame from moving more than the full gap.
      float dampeningX = UnityEngine.Time.deltaTime * 15f;
      float dampeningY = UnityEngine.Time.deltaTime * 8f;
		//make sure dampening values aren't larger than 1
      if( dampeningX > 1f )
      {
    	  dampeningX = 1f;
      }
      
      if( dampeningY > 1f)
      {
    	  dampeningY = 1f;
      }

      float difX = posDif.x * dampeningX;
      float difY = posDif.y * dampeningY;
      
      //We enforce a minimum movement speed when interpolating
      float minMovementX = 0.07f;
      float minMovementY = 0.07f;
      // E.g. posDif.x 2 at fraction 0.25 gives 0.5; posDif.x 0.1 gives 0.025, raised to 0.07;
      // posDif.x 0.05 gives 0.0125, raised to 0.07 and then capped at 0.05, closing the gap
      // exactly.
      if( difX < minMovementX )
      {
    	  difX = minMovementX;
    	  if( difX > posDif.x )
    	  {
    		  difX = posDif.x;
    	  }
      }
      
      if( difY < minMovementY )
      {
    	  difY = minMovementY;
    	  if( difY > posDif.y )
    	  {
    		  difY = posDif.y;
    	  }
      }

      centerPoint.transform.localPosition += new Vector3(difX, difY, 0);

      lastWorldPositionWhileInterpolating = centerPoint.transform.position;
    }
	
	/// <summary>
	/// Snaps to the starting offset and clears the counter, so the next frame begins from an empty
	/// gap.
	/// </summary>
	protected void DoTeleport()
	{
		centerPoint.transform.localPosition = localPositionAtStart;
		lastWorldPositionWhileInterpolating = centerPoint.transform.position;
		framesAtTeleportDistance = 0;
	}
	
	/// <summary>
	/// Before Racing and outside PostRace no animation pass runs, though LateUpdate still positions
	/// the center point.
	/// </summary>
	protected virtual void MainRaceUpdate()
	{
		if (RaceController.instance.currentRaceState != RaceState.Racing 
			&& RaceController.instance.currentRaceState != RaceState.PostRace)
		{
			return;
		}
		
		//do visible stuff here
		UpdateMovementAnimation();
		UpdateMountedAnimation();
		UpdateDeathAndRespawnAnimation();
		UpdateTrackedWeapon();
	}
	
	protected void UpdateMovementAnimation()
	{
		//initialize for easier readable code
		bool isGrounded = characterState.characterController.isGrounded;
		Vector3 velocity = characterState.velocity;
		
		CharacterAnimations characterAnimation = characterLWFSprite.currentAnimation;
		CharacterLife characterLife = characterState.characterLife;
		
		//reset movement animation speed
		characterLWFSprite.SetTickRate(defaultTickRate);
		
		//if a character is mounted or dead, no animations need to change, we can return
		if( characterLife != CharacterLife.Alive ||  characterAnimation == CharacterAnimations.CastThrow)
		{
			// Previous-frame state is still recorded here, so a stale grounded flag cannot fire a
			// take-off or landing once these conditions end.
			groundedLastFrame = isGrounded;
			velocityLastFrame = velocity;
			return;
		}
		

		//update movement animation speed
		if(characterAnimation == CharacterAnimations.Run || characterAnimation == CharacterAnimations.WeaponRun)
		{
			if(velocity.x > 0.1f)
			{
				// Tick scales inversely with horizontal speed and is clamped; with topSpeed 10 and
				// default 1, velocity.x 5 gives 2 (the max), 10 gives 1, and 40 gives 0.25, raised
				// to the 0.5 min.
				float tick = (characterState.topSpeed / velocity.x) * defaultTickRate;
				
				if(tick < minTickRate)
				{
					tick = minTickRate;
				}
				else if(tick > maxTickRate)
				{
					tick = maxTickRate;
				}
				
				
				
				characterLWFSprite.SetTickRate(tick);
			}
			else //if player's not moving we want to stop animations
			{
				characterLWFSprite.SetTickRate(0.1f, true);
			}
		}
		
		//jumping and landing
		if(!characterState.hasCrossedFinishLine)
		{
			// Take-off needs upward velocity, so stepping off a ledge is handled by the falling
			// branch on the next airborne frame.
			if(!isGrounded && groundedLastFrame)
			{
				//if start jumping
				if(velocity.y > 0f)
				{
					if(isHoldingWeapon)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpStart, true);
					}
					else
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.JumpStart, true);
					}
				}
			}
			else if(!isGrounded && !groundedLastFrame)
			{
				//if double tap
				if(velocity.y > velocityLastFrame.y)
				{
					if(isHoldingWeapon)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpDouble, false);
					}
					else
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.JumpDouble, false);
					}
					PlaySwoosh();
				}
				else if(velocityLastFrame.y > velocityToTriggerJumpCrestAnimation && velocity.y <= velocityToTriggerJumpCrestAnimation)
				{
					// The crest follows only a jump start; a double jump keeps playing through the
					// threshold.
					if(characterAnimation == CharacterAnimations.JumpStart)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.JumpCrest, false);
					}
					if(characterAnimation == CharacterAnimations.WeaponJumpStart)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpCrest, false);
					}
				}
				else if(characterAnimation == CharacterAnimations.Run || characterAnimation == CharacterAnimations.WeaponRun)
				{
					// Airborne while still showing a run animation, such as after running off an
					// edge, switches to the falling loop.
					if(isHoldingWeapon)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpFall, true);
					}
					else
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.JumpFall, true);
					}
				}
			}
			else if(!groundedLastFrame && isGrounded)
			{
				// Landing plays only out of a jump animation; any other current animation is left
				// playing on touchdown.
				if(characterAnimation == CharacterAnimations.JumpFall || characterAnimation == CharacterAnimations.WeaponJumpFall
				   || characterAnimation == CharacterAnimations.JumpCrest || characterAnimation == CharacterAnimations.WeaponJumpCrest
				   || characterAnimation == CharacterAnimations.JumpDouble || characterAnimation == CharacterAnimations.WeaponJumpDouble
				   || characterAnimation == CharacterAnimations.JumpStart || characterAnimation == CharacterAnimations.WeaponJumpStart)
				{
					if(isHoldingWeapon)
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpLand, false);
					}
					else
					{
						characterLWFSprite.PlayAnimation(CharacterAnimations.JumpLand, false);
					}
				}
			}
		}
		
		// After the finish line, jumps use the plain double-jump and landing animations regardless
		// of weapon, and the podium animation is chosen by finish place.
		if(characterState.hasCrossedFinishLine == true)
		{
			if(!isGrounded && groundedLastFrame)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.JumpDouble, false);
			}
			
			if(isGrounded && !groundedLastFrame)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.JumpLand, false);
			}
			
			// Being anywhere but the podium position clears the flag, so the place animation
			// starts once per arrival; places other than 1 to 4 play nothing but still set the
			// flag.
			if(transform.position != characterState.podiumFinishPosition)
			{
				playedPodiumAnimation = false;
			}
			else if(!playedPodiumAnimation)
			{
				switch(characterState.characterFinishPosition)
				{
				case 1:
					characterLWFSprite.PlayAnimation(CharacterAnimations.FirstPlaceLoopStart, false);
					break;
					
				case 2:
					characterLWFSprite.PlayAnimation(CharacterAnimations.SecondPlaceLoopStart, false);
					break;
					
				case 3:
					characterLWFSprite.PlayAnimation(CharacterAnimations.ThirdPlaceLoopStart, false);
					break;
					
				case 4:
					characterLWFSprite.PlayAnimation(CharacterAnimations.FourthPlaceLoopStart, false);
					break;
				}
				
				playedPodiumAnimation = true;
			}
		}
		
		
		//update grounded status and velocity for next frame
		groundedLastFrame = isGrounded;
		velocityLastFrame = velocity;
	}
	
	protected void PlaySwoosh()
	{  
        // Places the detached swoosh at the character's current position plus the offset captured
        // in Start.
        swoosh.transform.position = transform.position + swooshOffset;
        swoosh.Play();
	}

	/// <summary>
	/// Places the sprite at the mount's reported character position scaled by the mount's vertical
	/// local scale; e.g. (0,2,0) on a mount scaled 1.5 becomes (0,3,0). Rotation comes from the
	/// mount as Euler angles.
	/// </summary>
	protected void UpdateMountedAnimation()
	{
		CharacterAnimations characterAnimation = characterLWFSprite.currentAnimation;
		CharacterLife characterLife = characterState.characterLife;
	
		if(characterLife != CharacterLife.Mounted || characterAnimation == CharacterAnimations.MountedCastThrow)
		{
			return;
		}
		
		//update local position and rotation
		if(mountLWFSprite == null)
		{
			mountLWFSprite = characterDirector.mountAnimation.mountSprite;
		}
		
		if(mountLWFSprite != null)
		{
			characterLWFSprite.transform.localPosition = mountLWFSprite.GetCharacterPosition() * mountLWFSprite.transform.localScale.y;
			characterLWFSprite.transform.localRotation = Quaternion.Euler(mountLWFSprite.GetCharacterRotation());
		}
		
		//update animation
		if(isHoldingWeapon)
		{
			// Started only when not already playing, so the looping mounted animation isn't
			// restarted every frame.
			if(characterAnimation != CharacterAnimations.MountedWeapon)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.MountedWeapon, true);
			}
		}
		else
		{
			if(characterAnimation != CharacterAnimations.Mounted)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.Mounted, true);
			}
		}
	}
	
	/// <summary>
	/// Changes only the alpha channel of the cached material, leaving its RGB untouched.
	/// </summary>
	protected void UpdateDeathAndRespawnAnimation()
	{
		if(spriteMaterial == null)
		{
			if(characterLWFSprite.renderer != null)
			{
				spriteMaterial = characterLWFSprite.renderer.material;
			}
			else
			{
				return;
			}
		}
		
		if(characterState.invincibilityTimer > 0f)
		{
			isPlayingRespawningAnimation = true;
			
			//update
			if(spriteMaterial.color.a <= spriteAlphaMin)
			{
				fadingOut = 1f;
			}
			else if(spriteMaterial.color.a >= 1f)
			{
				fadingOut = - 1f;
			}
			
			Color tempColor = spriteMaterial.color;
			tempColor.a += fadingOut * spriteFadeSpeed * Time.deltaTime;
			
			if(tempColor.a > 1f)
			{
				tempColor.a = 1f;
			}
			else if(tempColor.a < spriteAlphaMin)
			{
				tempColor.a = spriteAlphaMin;
			}
			
			spriteMaterial.color = tempColor;
		}
		else if(isPlayingRespawningAnimation)
		{
			isPlayingRespawningAnimation = false;
			if(characterState.deathTimer <= 0f) //ASSSUMING, because we can dies and recover
			{			
				// Skipped while the death timer is still positive, leaving alpha where the blink
				// left it.
				Color tempColor = spriteMaterial.color;
				tempColor.a = 1f;
				spriteMaterial.color = tempColor;
			}
		}
	}
	
	protected void UpdateTrackedWeapon()
	{
		//initialize for easier readable code
		CharacterAnimations characterAnimation = characterLWFSprite.currentAnimation;
		CharacterLife characterLife = characterState.characterLife;
		
		//update holding weapon status
		bool playWeaponAnimation = false;
		// Walks backwards so RemoveAt doesn't shift entries not yet visited; a destroyed
		// GameObject compares equal to null in Unity, so its entry is dropped.
		for(int i = trackedWeaponList.Count - 1; i >= 0; i--)
		{
			if(trackedWeaponList[i].trackedWeapon == null)
			{
				trackedWeaponList.RemoveAt(i);
			}
			else
			{
				//update position and rotation
				trackedWeaponList[i].trackedWeapon.transform.localPosition = characterLWFSprite.GetHeldWeaponPosition();
				trackedWeaponList[i].trackedWeapon.transform.localRotation = Quaternion.Euler(characterLWFSprite.GetHeldWeaponRotation());
				
				if(trackedWeaponList[i].needAnimation == true)
				{
					playWeaponAnimation = true;
				}
			}
		}
		
		//if character need to hold weapon animation but not yet
		if(playWeaponAnimation == true && isHoldingWeapon == false)
		{
			SetHoldingWeaponAnimation(true);
		}
		
		if(trackedWeaponList.Count == 0 && isHoldingWeapon == true)
		{			
			SetHoldingWeaponAnimation(false);
		}
		
		//switch the run animation to the weapon run while holding a weapon
		if(characterAnimation == CharacterAnimations.Run && isHoldingWeapon == true)
		{
			characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponRun, true);
		}
	}
	
	/// <summary>
	/// The parameter shadows the property, hence this. Holding maps each plain run or jump
	/// animation to its weapon twin and makes WeaponRun the default; releasing maps only WeaponRun
	/// back to Run, so other weapon animations play out. Each check rereads the current animation
	/// after the previous swap.
	/// </summary>
	protected void SetHoldingWeaponAnimation(bool isHoldingWeapon)
	{
		this.isHoldingWeapon = isHoldingWeapon;
		
		if(isHoldingWeapon)
		{
			//make sure it's set the right default animation
			characterLWFSprite.SetDefaultAnimation(CharacterAnimations.WeaponRun);
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.Run)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponRun, true);
			}
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.JumpStart)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpStart, false);
			}
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.JumpCrest)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpCrest, false);
			}
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.JumpFall)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpFall, true);
			}
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.JumpDouble)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpDouble, false);
			}
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.JumpLand)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.WeaponJumpLand, false);
			}
		}
		else
		{
			//make sure it's set the right default animation
			characterLWFSprite.SetDefaultAnimation(CharacterAnimations.Run);
			
			if(characterLWFSprite.currentAnimation == CharacterAnimations.WeaponRun)
			{
				characterLWFSprite.PlayAnimation(CharacterAnimations.Run, true);
			}
		}
	}
	
	public void SetCharacterSprite(CharacterLWFSprite characterSprite)
	{
		characterLWFSprite = characterSprite;
	}
	
	public void SetCharacterVisible(bool isVisible)
	{
		characterLWFSprite.SetCharacterSpriteVisible(isVisible);
	}
	
	/// <summary>
	/// Multipliers are relative to the default tick, which is 0 until Start runs; e.g. default 1
	/// with (0.25, 4) allows ticks from 0.25 to 4 in UpdateMovementAnimation.
	/// </summary>
	public void SetAnimationTick(float minTick = 0.5f, float maxTick = 2f)
	{
		maxTickRate = defaultTickRate * maxTick;
		minTickRate = defaultTickRate * minTick;
	}
	
	public void ResetAnimationTick()
	{
		// Restores the half-to-double range set in Start.
		maxTickRate = defaultTickRate * 2f;
		minTickRate = defaultTickRate * 0.5f;
	}
	
	public void ResetPosition()
	{
	  // Unlike DoTeleport, leaves the saved world position and teleport counter unchanged.
	  centerPoint.transform.localPosition = localPositionAtStart;
	}
}
