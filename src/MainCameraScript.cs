/*
 * Drives a 2D orthographic race camera that follows a character, or later its ragdoll head, along
 * a path of zoom waypoints. It shifts the player sideways according to race place and, at race
 * end, glides to the podium. The public SetCameraTo methods only change the cameraState property
 * or snap the pose. Each frame, Update reads that state, gets a target position and zoom from
 * GetCameraGoodPositionAndZoom, and moves the transform. It then layers camera shake on top and
 * passes the frame's movement and zoom change to the parallax objects. Start must run before
 * tracking, and SetCameraToRaceStart supplies the waypoints, parallax list and character that
 * tracking depends on.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCameraScript : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one other scripts reach.
	/// </summary>
	public static MainCameraScript instance;
	public Camera theCamera;
	public Collider blockingCollider;
	public GameObject friendsPanelBlock;
	
	/// <summary>
	/// World units between the first-place player and the right edge of the view; Start turns this
	/// and the next field into horizontal offsets.
	/// </summary>
	public float firstPlaceDistanceFromRightWall = 10.0f;
	public float fourthPlaceDistanceFromLeftWall = 7;
	
	/// <summary>
	/// Only x is eased toward the place-based target in Update; all three components are added to
	/// the path point in GetCameraGoodPositionAndZoom.
	/// </summary>
	public Vector3 cameraFollowOffset = Vector3.up;
	public float cameraPositionMoveSpeed = 3.0f;
	/// <summary>
	/// Zero-based race place, with 0 meaning first.
	/// </summary>
	private int currentPosition = 1;
	private List<CameraZoomTransform> cameraZoomTransforms;

	private Vector3 cameraInitialPosition = Vector3.zero;
	private Vector3 lastCameraPosition = Vector3.zero;
	private float basicOffsetX;
	private float offsetForPosition;
	private float targetOffsetX;
	/// <summary>
	/// Orthographic size captured in Start; the ratio of current size to this scales offsets and
	/// the vertical tracking band.
	/// </summary>
	private float originalZoom = 10.0f;
	private float zoomLastFrame = 10.0f;
	
	private GameObject characterToFollow;
	private GameObject ragdollHeadToFollow;
	
	public MainCameraState cameraState {
		get; 
		private set;
	}
	private MainCameraState cameraStateBeforeRagdoll = MainCameraState.TrackingCharacter;
	
	/// <summary>
	/// Vertical band around the camera centre, scaled by the zoom ratio; while the tracked object
	/// stays inside it, plain tracking continues.
	/// </summary>
	private float cameraUpperBound = 4.5f;
	private float cameraLowerBound = -8;
	
	/// <summary>
	/// Lines the Above and Below states use to place or release the tracked object vertically.
	/// </summary>
	private float cameraUpperLowerBound = -6.5f;
	private float cameraLowerUpperBound = -7;
	
	/// <summary>
	/// Set by SetCameraToFollowSoul so that the glide back covers its distance in the time given.
	/// </summary>
	private float trackSoulSpeed = 0;
	/// <summary>
	/// Cap in world units per second for the character tracking states.
	/// </summary>
	private float maximumMoveSpeed = 45;
	
	// Parallax Information
	private List<ParallaxObject> parallaxObjects;
	
	// Ending Race Information
	protected Vector3 raceOverOffsetFromPodium = new Vector3(0.9f, 4, 0);
	protected float endingRaceTime = 2;
	protected float endingRaceFinalZoom = 9.3f;
	protected Vector3 endingRaceInitialPosition;
	protected Vector3 endingRaceFinalPosition;
	/// <summary>
	/// Seconds since SetCameraToEndingRace; timer divided by endingRaceTime drives the podium
	/// interpolation.
	/// </summary>
	protected float endingRaceTimer;
	protected float endingRaceInitialZoom;

	// Camera Shaking Variables.
	protected float shakeDecay;
	protected float shakeIntensity;
	/// <summary>
	/// Offset applied last frame; it is removed before a new one is added, so shakes don't
	/// accumulate.
	/// </summary>
	protected Vector3 currentShakeVector;
	
	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () {
		cameraState = MainCameraState.NotInRace;
		// Orthographic size is half the view height, so multiplying by aspect gives half the
		// width.
		float cameraHeight = this.camera.orthographicSize;
		float cameraWidth = cameraHeight * camera.aspect;
		// With size 10 and aspect 1.6, the half-width is 16 and basicOffsetX is -6: the camera
		// sits 6 left of the player, leaving the player 10 from the right edge.
		basicOffsetX = -1 * (cameraWidth - firstPlaceDistanceFromRightWall);
		// Continuing that example: (6 + 9) / 3 = 5, so place index 3 gives an offset of -6 + 15 =
		// 9 and leaves the player 7 from the left edge.
		offsetForPosition = (basicOffsetX * -1 + (cameraWidth - fourthPlaceDistanceFromLeftWall)) / 3;
		
		lastCameraPosition = this.transform.position;
		targetOffsetX = cameraFollowOffset.x;
		
		cameraInitialPosition = this.transform.position;
		originalZoom = cameraHeight;
		// Matching the original zoom makes the first parallax zoom delta zero.
		zoomLastFrame = cameraHeight;
	}
	
	public void UpdateCurrentPlayerPosition(int newPosition){
		// Place 1 becomes 0 and place 4 becomes 3; no clamping is done.
		currentPosition = newPosition - 1;
	}
	
	// Update is called once per frame
	void Update () {
		// Outside a race, nothing runs, including shake and parallax.
		if(cameraState == MainCameraState.NotInRace)
			return;
		if(theCamera == null || this.transform == null)
			return;
		targetOffsetX = basicOffsetX + currentPosition * offsetForPosition;
		// At half the original zoom the offset halves, keeping the player at the same fraction of
		// the screen.
		targetOffsetX = targetOffsetX * theCamera.orthographicSize / originalZoom;
		//see if we need to move our camera offset
		if(cameraFollowOffset.x != targetOffsetX){
			//see if we are close
			if( Mathf.Abs(cameraFollowOffset.x - targetOffsetX) <= cameraPositionMoveSpeed * Time.deltaTime)
				cameraFollowOffset.x = targetOffsetX;
			//otherwise move the correct direction
			else if(cameraFollowOffset.x < targetOffsetX)
				cameraFollowOffset.x += cameraPositionMoveSpeed * Time.deltaTime;
			else if(cameraFollowOffset.x > targetOffsetX)
				cameraFollowOffset.x -= cameraPositionMoveSpeed * Time.deltaTime;
				
		}
		
		// Fallback target when there are no waypoints or no object to track.
		Vector3 cameraGoodPosition = cameraInitialPosition;
		float cameraGoodZoom = originalZoom;
		if(cameraZoomTransforms != null){
			// Ragdoll states aim at the head; every other state aims at the character.
			if(cameraState == MainCameraState.TrackRagdoll || cameraState == MainCameraState.TrackRagdollAbove || cameraState == MainCameraState.TrackRagdollBelow){
				if(ragdollHeadToFollow != null)
					GetCameraGoodPositionAndZoom(ragdollHeadToFollow, out cameraGoodPosition, out cameraGoodZoom);
			}
			else{
				if(characterToFollow != null)
					GetCameraGoodPositionAndZoom(characterToFollow, out cameraGoodPosition, out cameraGoodZoom);
			}
		}
		float scaledCameraSize = theCamera.orthographicSize / originalZoom;
		//instruct camera to switch between states
		if(cameraState == MainCameraState.TrackingCharacter || 
			cameraState == MainCameraState.TrackCharacterAbove || cameraState == MainCameraState.TrackCharacterBelow){
			if(characterToFollow != null){
				// Inside the band, Above and Below return to plain tracking only once the path
				// target has reached the camera's height from that side. Leaving the band from
				// plain tracking picks Above or Below.
				if(characterToFollow.transform.position.y <= this.transform.position.y + cameraUpperBound * scaledCameraSize
					&& characterToFollow.transform.position.y >= this.transform.position.y + cameraLowerBound * scaledCameraSize){
					if(cameraState == MainCameraState.TrackingCharacter){
						//do nothing
					}
					else if(cameraState == MainCameraState.TrackCharacterAbove){
						if(cameraGoodPosition.y >= this.transform.position.y){
							cameraState = MainCameraState.TrackingCharacter;
						}
					}
					else if(cameraState == MainCameraState.TrackCharacterBelow){
						if(cameraGoodPosition.y <= this.transform.position.y){
							cameraState = MainCameraState.TrackingCharacter;
						}
					}
				}
				else{
					if(cameraState == MainCameraState.TrackingCharacter){
						if(characterToFollow.transform.position.y >= this.transform.position.y + cameraUpperBound * scaledCameraSize){
							cameraState = MainCameraState.TrackCharacterAbove;
						}else{
							cameraState = MainCameraState.TrackCharacterBelow;
						}
					}
				}
			}
		}
		else if(cameraState == MainCameraState.TrackRagdoll || cameraState == MainCameraState.TrackRagdollAbove
			|| cameraState == MainCameraState.TrackRagdollBelow){
			// Same band logic as above, applied to the ragdoll head.
			if(ragdollHeadToFollow != null){
				if(ragdollHeadToFollow.transform.position.y <= this.transform.position.y + cameraUpperBound * scaledCameraSize
					&& ragdollHeadToFollow.transform.position.y >= this.transform.position.y + cameraLowerBound * scaledCameraSize){
					if(cameraState == MainCameraState.TrackRagdoll){
						//do nothing
					}
					else if(cameraState == MainCameraState.TrackRagdollAbove){
						if(cameraGoodPosition.y >= this.transform.position.y){
							cameraState = MainCameraState.TrackRagdoll;
						}
					}
					else if(cameraState == MainCameraState.TrackRagdollBelow){
						if(cameraGoodPosition.y <= this.transform.position.y){
							cameraState = MainCameraState.TrackRagdoll;
						}
					}
				}
				else{
					if(cameraState == MainCameraState.TrackRagdoll){
						if(ragdollHeadToFollow.transform.position.y >= this.transform.position.y + cameraUpperBound * scaledCameraSize){
							cameraState = MainCameraState.TrackRagdollAbove;
						}else{
							cameraState = MainCameraState.TrackRagdollBelow;
						}
					}
				}
			}
		}
		
		// Acts on the state as possibly changed by the transitions just made.
		if(cameraState == MainCameraState.NotInRace){
			//do nothing
		}else if(cameraState == MainCameraState.TrackingCharacter){
			Vector3 positionDifference = cameraGoodPosition - this.transform.position;
			// Squared lengths avoid a square root; at 60 fps the step limit is 0.75 units.
			if(positionDifference.sqrMagnitude <= maximumMoveSpeed * maximumMoveSpeed * Time.deltaTime * Time.deltaTime){
				this.transform.position = cameraGoodPosition;
			}else{
				this.transform.position += positionDifference.normalized * maximumMoveSpeed * Time.deltaTime;
			}
			// Zoom snaps to the target and is not rate-limited.
			theCamera.orthographicSize = cameraGoodZoom;
		}
		else if(cameraState == MainCameraState.TrackCharacterAbove){
			if(characterToFollow.transform.position.y < this.transform.position.y + cameraLowerUpperBound * scaledCameraSize){
				// Algebraically this is character y minus cameraUpperLowerBound times the scale:
				// the camera is placed 6.5 scaled units above the character.
				cameraGoodPosition.y = this.transform.position.y + (characterToFollow.transform.position.y -
					(this.transform.position.y + cameraUpperLowerBound * scaledCameraSize));
			}
			else{
				// Otherwise it drifts down 2 units per second, but never so far that the character
				// rises above the upper band edge.
				cameraGoodPosition.y = this.transform.position.y - 2 * Time.deltaTime;
				if(characterToFollow.transform.position.y > cameraGoodPosition.y + cameraUpperBound * scaledCameraSize){
					cameraGoodPosition.y = characterToFollow.transform.position.y - cameraUpperBound * scaledCameraSize;
				}
			}
			Vector3 positionDifference = cameraGoodPosition - this.transform.position;
			if(positionDifference.sqrMagnitude <= maximumMoveSpeed * maximumMoveSpeed * Time.deltaTime * Time.deltaTime){
				this.transform.position = cameraGoodPosition;
			}else{
				this.transform.position += positionDifference.normalized * maximumMoveSpeed * Time.deltaTime;
			}
			theCamera.orthographicSize = cameraGoodZoom;
		}
		else if(cameraState == MainCameraState.TrackCharacterBelow){
			if(characterToFollow != null){
				if(characterToFollow.transform.position.y > this.transform.position.y + cameraLowerUpperBound * scaledCameraSize){
					// Equals character y plus 7 scaled units, placing the camera above the
					// character by that amount.
					cameraGoodPosition.y = this.transform.position.y + (characterToFollow.transform.position.y - 
						(this.transform.position.y + cameraLowerUpperBound * scaledCameraSize));
				}
				else{
					// Drifts up 2 units per second, clamped so that the character stays at or
					// above the lower band edge, 8 scaled units below centre.
					cameraGoodPosition.y = this.transform.position.y + 2 * Time.deltaTime;
					if(characterToFollow.transform.position.y < cameraGoodPosition.y + cameraLowerBound * scaledCameraSize){
						cameraGoodPosition.y = characterToFollow.transform.position.y - cameraLowerBound * scaledCameraSize;
					}
				}
				Vector3 positionDifference = cameraGoodPosition - this.transform.position;
				if(positionDifference.sqrMagnitude <= maximumMoveSpeed * maximumMoveSpeed * Time.deltaTime * Time.deltaTime){
					this.transform.position = cameraGoodPosition;
				}else{
					this.transform.position += positionDifference.normalized * maximumMoveSpeed * Time.deltaTime;
				}
				theCamera.orthographicSize = cameraGoodZoom;
			}
		}
		else if(cameraState == MainCameraState.TrackRagdoll){
			// Snaps to the path target with no speed cap and leaves the zoom unchanged.
			this.transform.position = cameraGoodPosition;
		}
		else if(cameraState == MainCameraState.TrackRagdollAbove){
			if(ragdollHeadToFollow != null){
				if(ragdollHeadToFollow.transform.position.y < this.transform.position.y + cameraLowerUpperBound * scaledCameraSize){
					cameraGoodPosition.y = this.transform.position.y + (ragdollHeadToFollow.transform.position.y -
						(this.transform.position.y + cameraUpperLowerBound * scaledCameraSize));
				}
				else{
					cameraGoodPosition.y = this.transform.position.y - 2 * Time.deltaTime;
					if(ragdollHeadToFollow.transform.position.y > cameraGoodPosition.y + cameraUpperBound * scaledCameraSize){
						cameraGoodPosition.y = ragdollHeadToFollow.transform.position.y - cameraUpperBound * scaledCameraSize;
					}
				}
				// Same placement as the character Above case, but applied at once without a speed
				// cap or zoom change.
				this.transform.position = cameraGoodPosition;
			}
		}
		else if(cameraState == MainCameraState.TrackRagdollBelow){
			if(ragdollHeadToFollow != null){
				if(ragdollHeadToFollow.transform.position.y > this.transform.position.y + cameraLowerUpperBound * scaledCameraSize){
					cameraGoodPosition.y = this.transform.position.y + (ragdollHeadToFollow.transform.position.y -
						(this.transform.position.y + cameraLowerUpperBound * scaledCameraSize));
				}
				else{
					cameraGoodPosition.y = this.transform.position.y + 2 * Time.deltaTime;
					if(ragdollHeadToFollow.transform.position.y < cameraGoodPosition.y + cameraLowerBound * scaledCameraSize){
						cameraGoodPosition.y = ragdollHeadToFollow.transform.position.y - cameraLowerBound * scaledCameraSize;
					}
				}
				// Same placement as the character Below case, applied at once.
				this.transform.position = cameraGoodPosition;
			}
		}
		else if(cameraState == MainCameraState.TrackSoul){
			if(characterToFollow != null){
				// Restores the vertical placement of the state held before the ragdoll; after
				// plain tracking, the path target is used unchanged.
				if(cameraStateBeforeRagdoll == MainCameraState.TrackCharacterBelow){
					cameraGoodPosition.y = this.transform.position.y + (characterToFollow.transform.position.y - 
						(this.transform.position.y + cameraLowerUpperBound * scaledCameraSize));
				}
				else if(cameraStateBeforeRagdoll == MainCameraState.TrackCharacterAbove){
					cameraGoodPosition.y = this.transform.position.y + (characterToFollow.transform.position.y -
						(this.transform.position.y + cameraUpperLowerBound * scaledCameraSize));
				}
				
				Vector3 difference = cameraGoodPosition - this.transform.position;
				if(difference.magnitude <= trackSoulSpeed * Time.deltaTime){
					this.transform.position = cameraGoodPosition;
					// Arrival ends the soul glide and resumes normal tracking.
					cameraState = MainCameraState.TrackingCharacter;
				}else{
					this.transform.position += trackSoulSpeed * Time.deltaTime * difference.normalized;
				}
			}
		}
		else if(cameraState == MainCameraState.EndingRace){
			endingRaceTimer += Time.deltaTime;
			if(endingRaceTimer >= endingRaceTime){
				this.SetCameraToPostRace();
			}
			else{
				Vector3 differenceVector = endingRaceFinalPosition - endingRaceInitialPosition;
				// Linear interpolation: with endingRaceTime 2, after 0.5 s the position and zoom
				// are 25% of the way to the podium pose.
				this.transform.position = endingRaceInitialPosition + (endingRaceTimer/endingRaceTime) * differenceVector;
				
				float zoomDifference = endingRaceFinalZoom - endingRaceInitialZoom;
				this.theCamera.orthographicSize = endingRaceInitialZoom + (endingRaceTimer/endingRaceTime) * zoomDifference;
			}
		}else if(cameraState == MainCameraState.PostRace){
			//do nothing
		}
		
		//update camera shake.
		if(isShaking){
			// Each frame, a new offset is picked inside a sphere of radius intensity, with z
			// zeroed to keep the camera in its plane. Intensity 0.5 with decay 0.05 lasts 10
			// frames.
			if(shakeIntensity > 0){
				this.transform.position -= currentShakeVector;
				currentShakeVector = UnityEngine.Random.insideUnitSphere * shakeIntensity;
				currentShakeVector.z = 0;
				this.transform.position += currentShakeVector;
				shakeIntensity -= shakeDecay;
			} else {
				// Removes the last offset and clears the shaking flag.
				this.StopShake();
			}
		}
		
		if(parallaxObjects != null){
			foreach(ParallaxObject parallaxObject in parallaxObjects){
				if(parallaxObject == null)
					continue;

				// The delta includes this frame's shake and any state snaps.
				parallaxObject.updateCameraMove(this.transform.position - lastCameraPosition);
				
				// get the zoom changes.
				float deltaCameraSize = (theCamera.orthographicSize / originalZoom) - (zoomLastFrame / originalZoom);
				
				// Needed to fix a bug where the camera would error saying that the game object didn't exist.
				// Seams to have been fixed with this.
				if(parallaxObject != null && this != null && this.transform != null) {
					parallaxObject.updateCameraScale(deltaCameraSize, this.transform.position);
				}
			}
		}
		
		// Stored after all moves so next frame's deltas cover everything applied this frame.
		lastCameraPosition = this.transform.position;
		zoomLastFrame = theCamera.orthographicSize;
	}
	
	/// <summary>
	/// Looks ahead by the x offset and finds the first waypoint pair whose x range holds that
	/// point; y and zoom are interpolated linearly between the pair. Example: waypoints at x 0 (y
	/// 2, zoom 10) and x 20 (y 6, zoom 8) with a look-ahead of 5 give 25%, so y is 3 before the
	/// offset and zoom is 9.5. With no matching pair, the result is Vector3.zero and originalZoom.
	/// </summary>
	protected void GetCameraGoodPositionAndZoom(GameObject trackedGO, out Vector3 goodPosition, out float goodZoom){
		Vector3 cameraGoodPosition = Vector3.zero;
		float cameraGoodZoom = originalZoom;
		for(int i=1; cameraZoomTransforms != null && i<cameraZoomTransforms.Count; i++){
			if(trackedGO == null || cameraZoomTransforms == null)
				break;
			//find where along this stretch of camera the character is on.
			if(trackedGO.transform.position.x + this.cameraFollowOffset.x >= cameraZoomTransforms[i-1].gameObject.transform.position.x){
				if(trackedGO.transform.position.x + cameraFollowOffset.x < cameraZoomTransforms[i].gameObject.transform.position.x){
					//figure out where our camera is supposed to be.
					Vector3 relativeTransform = Vector3.back * 10;
					relativeTransform.x = trackedGO.transform.position.x;
					
					// The inner test can only pass when the pair's x values differ, so this
					// denominator is never zero.
					float percentThroughSection = (trackedGO.transform.position.x + this.cameraFollowOffset.x - cameraZoomTransforms[i-1].gameObject.transform.position.x)/
					  (cameraZoomTransforms[i].gameObject.transform.position.x - cameraZoomTransforms[i-1].gameObject.transform.position.x);
					float totalYChange = cameraZoomTransforms[i].gameObject.transform.position.y - cameraZoomTransforms[i-1].gameObject.transform.position.y;
					totalYChange *= percentThroughSection;
					relativeTransform.y = cameraZoomTransforms[i-1].gameObject.transform.position.y + totalYChange;
					relativeTransform += this.cameraFollowOffset;
					
					cameraGoodPosition = relativeTransform;
					
					//find zoom level.
					float prevZoom = cameraZoomTransforms[i-1].zoomLevel;
					float afterZoom = cameraZoomTransforms[i].zoomLevel;
					cameraGoodZoom = prevZoom + (afterZoom - prevZoom) * percentThroughSection;
						
					break;
				}
			}
		}
		goodPosition = cameraGoodPosition;
		goodZoom = cameraGoodZoom;
	}
	
	public void SetCameraToNotInRace(){
		cameraState = MainCameraState.NotInRace;
		// Restores the pose captured in Start; Update then does nothing.
		this.transform.position = cameraInitialPosition;
		theCamera.orthographicSize = originalZoom;
	}
	
	/// <summary>
	/// Keeps the stage lists by reference and snaps to the path pose at once. RaceStart has no move
	/// branch in Update, so the camera holds still until SetCameraToTrackingCharacter.
	/// </summary>
	public void SetCameraToRaceStart(GameObject characterToTrack, List<CameraZoomTransform> stageCameraZoomTransforms,
		List<ParallaxObject> stageParallaxObjects){
		cameraZoomTransforms = stageCameraZoomTransforms;
		parallaxObjects = stageParallaxObjects;
		characterToFollow = characterToTrack;
		Vector3 currentCameraGoodPosition = cameraInitialPosition;
		float currentCameraGoodZoom = originalZoom;
		if(cameraZoomTransforms != null){
			GetCameraGoodPositionAndZoom(characterToTrack, out currentCameraGoodPosition, out currentCameraGoodZoom);
		}
		this.transform.position = currentCameraGoodPosition;
		theCamera.orthographicSize = currentCameraGoodZoom;
		lastCameraPosition = this.transform.position;
		// Resetting last-frame values stops parallax from reading the snap as movement.
		zoomLastFrame = currentCameraGoodZoom;
		cameraState = MainCameraState.RaceStart;
	}
	
	public void SetCameraToTrackingCharacter(){
		cameraState = MainCameraState.TrackingCharacter;
	}
	
	/// <summary>
	/// Keeps the prior state for TrackSoul. Above and Below map to their ragdoll forms, and any
	/// other state becomes TrackRagdoll.
	/// </summary>
	public void SetCameraToFollowRagdoll(GameObject ragdollHeadToFollow){
		this.ragdollHeadToFollow = ragdollHeadToFollow;
		this.cameraStateBeforeRagdoll = cameraState;
		if(cameraState == MainCameraState.TrackCharacterAbove){
			cameraState = MainCameraState.TrackRagdollAbove;
		} 
		else if(cameraState == MainCameraState.TrackCharacterBelow){
			cameraState = MainCameraState.TrackRagdollBelow;
		} else {
			cameraState = MainCameraState.TrackRagdoll;
		}		
	}
	
	public void SetCameraToEndingRace(){
		endingRaceInitialPosition = this.transform.position;
		// Requires StageController.instance to have a current stage with a podium.
		endingRaceFinalPosition = StageController.instance.currentStage.podium.transform.position + raceOverOffsetFromPodium;
		endingRaceFinalPosition.z = -10;
		endingRaceInitialZoom = theCamera.orthographicSize;
		endingRaceTimer = 0;
		cameraState = MainCameraState.EndingRace;
	}
	
	/// <summary>
	/// Also called by Update when the ending timer runs out.
	/// </summary>
	public void SetCameraToPostRace(){
		cameraState = MainCameraState.PostRace;
		this.transform.position = endingRaceFinalPosition;
		theCamera.orthographicSize = endingRaceFinalZoom;
	}
	
	public void SetCameraToFollowSoul(float timeLeft){
		Vector3 goodPosition = Vector3.zero;
		float goodZoom = 10;
		GetCameraGoodPositionAndZoom(characterToFollow, out goodPosition, out goodZoom);
		
		float distance = (this.transform.position - goodPosition).magnitude;
		// Speed is distance divided by time, so 12 units over 2 s gives 6 units per second.
		trackSoulSpeed = distance / timeLeft;
		
		cameraState = MainCameraState.TrackSoul;
	}
	public void SetCameraBackToTrackingCharacterAfterRespawn(){
		cameraState = MainCameraState.TrackingCharacter;
	}
	
	/// <summary>
	/// Changes neither state nor last-frame values, so the next parallax update treats the jump as
	/// camera movement.
	/// </summary>
	public void TeleportCamera(GameObject characterGO){
		Vector3 currentCameraGoodPosition = cameraInitialPosition;
		float currentCameraGoodZoom = originalZoom;
		if(cameraZoomTransforms != null){
			GetCameraGoodPositionAndZoom(characterGO, out currentCameraGoodPosition, out currentCameraGoodZoom);
		}
		this.transform.position = currentCameraGoodPosition;
		theCamera.orthographicSize = currentCameraGoodZoom;
	}
	
	public void SetTouchable(bool enableTouch){
		if(blockingCollider == null)
			return;
		// Touch is unblocked only while no panels are open; a request to enable touch with panels
		// open leaves the collider as it is.
		if(enableTouch && PanelModel.allPanels.Count == 0)
			blockingCollider.enabled = false;
		else if(!enableTouch)
			blockingCollider.enabled = true;
	}
	
	// Camera Shaking Functions
	public bool isShaking { get; protected set; }
	public void shakeCamera(float iShakeIntensity, float iShakeDecay){
		
		// A shake started while another is running keeps the current offset so that Update can
		// remove it.
		if(isShaking == false) {
			currentShakeVector = Vector3.zero;
		}
		
		shakeIntensity = iShakeIntensity;
		shakeDecay = iShakeDecay;
		isShaking = true;
	}
	public void StopShake(){
		
		isShaking = false;
		this.transform.position -= currentShakeVector;
		currentShakeVector = Vector3.zero;
		shakeIntensity = 0;
		// Leaves the decay at 1 until the next shakeCamera call replaces it.
		shakeDecay = 1;
	}
}
