/*
 * Turns touch and mouse drags into camera panning, pinch zooming and flings by moving a hidden
 * physics-driven follow object and copying its position to the main camera every frame. Update
 * first clamps the follow object into bounds, then runs one behaviour picked by tmState: a timed
 * move, following a target, a timed zoom, or reading input. Input positions go through TouchBegan,
 * TouchMoved and TouchEnded, which share per-finger position arrays, the pinch distance and
 * centre, and a sampling timer used to measure fling speed. Each frame's camera movement and zoom
 * change are passed on to the parallax layers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances wake, the last one wins.
    /// </summary>
    public static TouchManager instance;

public enum TouchManagerState
{
	Normal = 0,
	Lerping = 1,
	Following = 2,
	Zooming = 3
}

// CAMERA POSITION AND SCALING
private GameObject cameraFollowObject;
private Camera mainCamera;
public float moveableObjectX;
public float moveableObjectY;
public bool anchorY;
private float initialAspect;

public float minScale = 1.0f;
public float maxScale = 1.0f;
public float testScale = 1.0f;

private float screenEdgeX;
private float screenEdgeY;

public bool moveableX;

public bool moveableY;

private float currentScale = 1.0f;

public bool zoomable = false;
private bool multitouch = false;


public float maxVelocity = 1.0f;
public float initialOrthographicSize = 10.0f;
private float previousOrthographicSize = 10.0f;
private Vector3 previousCameraPosition = Vector3.zero;

public float minDistance = 5.0f;

public float moveFactor = 0.1f;

public float moveForceFactor = 1.0f;

/// <summary>
/// Starts as Normal, the enum's zero value, so input is read until another state is requested.
/// </summary>
private TouchManagerState tmState;

// CAMERA LERP TO POSITION
private Vector3 lerpPosition = Vector3.zero;
private float lerpTime = 0.0f;
private float lerpTimer = 0.0f;

private float zoomAmount = 1.0f;
private float zoomFrom = 1.0f;
private float zoomTime = 0.0f;
private float zoomTimer = 0.0f;
private float townMaxScale = 1.0f;

private bool initialTownZooming = false;

private bool touchEnabled = true;

private GameObject tempFollowObject;

public List<ParallaxObject> parallaxObjects;

// TOUCH COMPUTING
public int maxFingers = 2;
private bool ENABLE_MOUSE = false;
private bool canMove = true;
private int buttonsPressed = 0;
private Vector3[] touchBeganPositions;
private float previousDistance;
private Vector3 previousCenterPoint = Vector3.zero;
private Vector3[] previousFrameTouchPositions;
private Vector3[] previousTouchPositions;
private Vector3[] previousTouchDis;
/// <summary>
/// Seconds between samples of previousTouchPositions; the fling speed in TouchEnded is measured
/// over this window.
/// </summary>
public float PREVIOUS_POSITION_DELTA = 0.5f;
private float prevPositionTimer;

private Vector3 currentPosition
{
    get
    {
        return cameraFollowObject.transform.position;
    }
    set
    {
        cameraFollowObject.transform.position = value;
    }
}

/// <summary>
/// CheckBounds treats this as the largest allowed x and maxPosX as the smallest; with
/// moveableObjectX 20 and screenEdgeX 8 the camera x is held in [-12, 12].
/// </summary>
private float minPosX
{
    get
    {
        return moveableObjectX - screenEdgeX;
    }
}

private float maxPosX
{
    get
    {
        return -moveableObjectX + screenEdgeX;
    }
}

private float minPosY
{
    get
    {
        return moveableObjectY - screenEdgeY;
    }
}

private float maxPosY
{
    get
    {
        return -moveableObjectY + screenEdgeY;
    }
}

void Awake()
{
	instance = this;
	mainCamera = Camera.main;

	Vector3 pos = Vector3.zero;
	// Keeps the camera's depth but moves it to the origin in x and y.
	pos.z = mainCamera.transform.position.z;
	mainCamera.transform.position = pos;

	// One slot per finger plus an extra last slot, index maxFingers, used by the mouse.
	touchBeganPositions = new Vector3[maxFingers+1];

	previousTouchPositions = new Vector3[20];
	previousFrameTouchPositions = new Vector3[20];

	previousCameraPosition = mainCamera.transform.position;

	if(Application.isEditor || GameModel.isTestMode)
	    ENABLE_MOUSE = true;

	previousOrthographicSize = initialOrthographicSize;

    screenEdgeX = Camera.main.orthographicSize * Camera.main.aspect;
    screenEdgeY = Camera.main.orthographicSize;


	// Half the visible width at the starting zoom; touch positions are always mapped with this
	// value, whatever the current zoom.
	initialAspect = Camera.main.orthographicSize * Camera.main.aspect ;
    cameraFollowObject = new GameObject();
    
	if(cameraFollowObject != null)
	{    
	    cameraFollowObject.name = "cameraFollowObject";    
	    cameraFollowObject.AddComponent<Rigidbody>();
	    // Drag makes a fling impulse from TouchEnded slow down and stop; gravity is off so the
	    // object only moves when pushed or placed.
	    cameraFollowObject.rigidbody.drag = 6.0f;
	    cameraFollowObject.rigidbody.useGravity = false;
	    cameraFollowObject.transform.position = pos;
	    // Parenting ties the follow object's lifetime to this object, alongside the explicit
	    // cleanup in OnDestroy.
	    cameraFollowObject.transform.parent = this.gameObject.transform;
	}
}

public void SetUpTouchCamera()
{	
	// Restores the zoom last set by a pinch and recomputes the scale ratio and visible
	// half-extents from it, so bounds match the new zoom.
	mainCamera.orthographicSize = previousOrthographicSize;	

	currentScale = previousOrthographicSize / initialOrthographicSize;

    screenEdgeX = Camera.main.orthographicSize * Camera.main.aspect;
    screenEdgeY = Camera.main.orthographicSize;
}

public void SetUpTouchCameraTown()
{
    MainCameraScript.instance.SetCameraToNotInRace();
    
    SetUpTouchCamera();
    
 	// Recentres on the origin, then tells the parallax layers about the jump with an unchanged
 	// size, so they shift but do not rescale.
 	currentPosition = new Vector3(0,0,currentPosition.z);

 	float lastFrameOthographicSize = mainCamera.orthographicSize;
 	
 	MoveParallaxObjects(currentPosition,
  	                    previousCameraPosition,
   	                    lastFrameOthographicSize);

	previousCameraPosition = currentPosition;
}

/// <summary>
/// Counts UI buttons held down; panning stays blocked while the count is above zero.
/// </summary>
public void HandleButtonDown()
{
    buttonsPressed += 1;
    canMove = false;
}

public void HandleButtonUp()
{
    buttonsPressed -= 1;
    // Clamps the count at zero so an extra release cannot leave it negative.
    if(buttonsPressed <= 0)
    {
        canMove = true;
        buttonsPressed = 0;
    }
}

void Update()
{
    // Clamping first pulls back any drift from last frame's physics before this frame's movement
    // is applied.
    CheckBounds();
    
    float lastFrameOthographicSize = mainCamera.orthographicSize;
    
	if(tmState == TouchManagerState.Lerping)
	{
	 	LerpCamera();
	}
	else if(tmState == TouchManagerState.Following)
	{
	 	FollowObject();
	}
    else if(tmState == TouchManagerState.Zooming)
    {
     	ZoomCamera();
    }
    else
    {
        TouchesUpdate();
    }

    // Read before the camera is moved below, so this is last frame's position and the parallax
    // layers receive only this frame's movement.
    previousCameraPosition = mainCamera.transform.position;
    
    MoveParallaxObjects(currentPosition,
                        previousCameraPosition,
                        lastFrameOthographicSize);

    // The camera copies the follow object, which is where all input, lerps and physics actually
    // move.
    mainCamera.transform.position = currentPosition;

    if(prevPositionTimer >= 0)
        prevPositionTimer -= Time.deltaTime;
}

// make sure to go back inside the bounds.
protected void CheckBounds()
{
    Vector3 pos = currentPosition;
    Vector3 vel = cameraFollowObject.rigidbody.velocity;

    if(moveableX)
    {
        // Zeroing velocity as well as the position stops a fling at the edge. If the range is
        // inverted (moveableObjectX 5, screenEdgeX 8 gives 3 and -3) both checks fire and the
        // second one wins.
        if(pos.x > minPosX)
        {
            vel.x = 0f;
            pos.x = minPosX;
        }

        if(pos.x < maxPosX)
        {
            vel.x = 0f;
            pos.x = maxPosX;
        }
    }

    if(moveableY)
    {       
        if(pos.y > minPosY)
        {
            vel.y = 0f;
            pos.y = minPosY;
        }

        if(pos.y < maxPosY)
        {
            vel.y = 0f;
            pos.y = maxPosY;
        }
    }
    else if(anchorY)
    {
        vel.y = 0;
        pos.y = maxPosY;           
    }

    currentPosition = pos;
    cameraFollowObject.rigidbody.velocity = vel;
}

protected void TouchesUpdate()
{
	bool passedPreviousPositionDelta = false;

	// A new position sample is taken only after the timer has run out; Update counts it down.
	if(prevPositionTimer <= 0)
		passedPreviousPositionDelta = true;
	
    int touchCount = Input.touchCount;

    if(touchCount > maxFingers)
        touchCount = maxFingers;

    if(!touchEnabled)
        touchCount = 0;

    // Once set, only the mouse branch clears it, so later single touches still count as multitouch
    // for pinch checks.
    if(touchCount > 1)
        multitouch = true;

    for(int i=0; i< touchCount; i++)
    {
   		// Any real touch turns mouse input off for good, since only Awake turns it on.
   		ENABLE_MOUSE = false;

        Touch touch = Input.GetTouch(i);
        int touchIndex = touch.fingerId;

        // Folds finger ids into the slot range; with maxFingers 2, ids 0, 1, 2 land in slots 0, 1,
        // 0.
        touchIndex = touchIndex % maxFingers;

        Vector3 touchPosition = mainCamera.ScreenToViewportPoint(touch.position);

        // Maps viewport 0..1 to -initialAspect..initialAspect; with initialAspect 15, viewport x
        // 0.75 becomes 7.5.
        touchPosition.x *= initialAspect * 2f;
        touchPosition.x -= initialAspect;
        touchPosition.y *= initialOrthographicSize * 2f;
        touchPosition.y -= initialOrthographicSize;
        
        if(touch.phase == TouchPhase.Began)
        {
            touchBeganPositions[touchIndex] = touchPosition;
            TouchBegan(touchIndex,touchPosition);

            previousTouchPositions[touchIndex] = touchPosition;
            previousFrameTouchPositions[touchIndex] = touchPosition;
        }
        else if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
        {
            TouchMoved(touchIndex,touchPosition);
            previousFrameTouchPositions[touchIndex] = touchPosition;

            if(passedPreviousPositionDelta
                && touchIndex < previousTouchPositions.Length)
            {
                previousTouchPositions[touchIndex] = touchPosition;
				prevPositionTimer = PREVIOUS_POSITION_DELTA;
            }
        }
        else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            TouchEnded(touchIndex,touchPosition);
        }
    }

    if(ENABLE_MOUSE &&  touchEnabled)
	{
        int touchIndex = maxFingers;

        
	    Vector3 touchPosition = mainCamera.ScreenToViewportPoint(Input.mousePosition);

		// Unlike touches, the mouse maps through the current half-extents, so its coordinates
		// follow the present zoom.
		touchPosition.x *= screenEdgeX * 2f;
		touchPosition.x -= screenEdgeX;
		touchPosition.y *= screenEdgeY * 2f;
		touchPosition.y -= screenEdgeY;

   		multitouch = false;
        
        // In the editor or test mode this reapplies testScale every frame, overriding other zoom
        // changes.
        ChangeScaleTestMode();
        
        if(Input.GetMouseButtonDown(0))
        {
            touchBeganPositions[touchIndex] = touchPosition;
            TouchBegan(touchIndex,touchPosition);
            
            previousTouchPositions[touchIndex] = touchPosition;
            previousFrameTouchPositions[touchIndex] = touchPosition;
        }
        else if(Input.GetMouseButton(0))
        {
			TouchMoved(touchIndex,touchPosition);
            previousFrameTouchPositions[touchIndex] = touchPosition;

            if(passedPreviousPositionDelta)
            {
                previousTouchPositions[touchIndex] = touchPosition;
				prevPositionTimer = PREVIOUS_POSITION_DELTA;
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {
			TouchEnded(touchIndex,touchPosition);
        }

	}
}


public GameObject PickGameObject(Vector2 screenPos)
{
    Ray ray = HUD.instance.hudCamera.ScreenPointToRay(screenPos);
    RaycastHit hit;
    if(Physics.Raycast(ray, out hit, Mathf.Infinity))
    {
        GameObject gameObject = hit.collider.gameObject;
        
        // Layer 10 is treated as GUI; hits on any other layer return null.
        if(gameObject != null && gameObject.layer == 10)
        {
            return gameObject; //That means we hit some GUI
        }
    }
    return null;
}

protected void TouchBegan(int iTouchIndex, Vector3 iTouchPosition)
{
	// The GUI check uses the mouse screen position for touches too.
	Vector3 mouseScreenPosition = Input.mousePosition;

	GameObject clickedObject = PickGameObject(new Vector2(mouseScreenPosition.x, mouseScreenPosition.y));

	// Recomputed from the raycast alone, so a press on GUI blocks dragging for this gesture.
	canMove = true;
	
	if(clickedObject != null)
	if(clickedObject.layer == 10)
	{
	    canMove = false;
	}

	// Stops any fling in progress as soon as a new touch starts.
	if(cameraFollowObject != null && cameraFollowObject.rigidbody != null)
    	cameraFollowObject.rigidbody.velocity = Vector3.zero;

    // A second finger starts a pinch: its distance and midpoint from finger 0's last position
    // become the baseline for TouchMoved.
    if(multitouch && zoomable && iTouchIndex > 0)
    {
        previousDistance = (previousFrameTouchPositions[0] - iTouchPosition).magnitude;
        previousCenterPoint = (previousFrameTouchPositions[0] + iTouchPosition)/2.0f;
    }
}

protected void TouchMoved(int iTouchIndex, Vector3 iTouchPosition)
{
    if(mainCamera != null && canMove)
    {
        // previousDistance is zero until a second finger begins and again after any touch ends, so
        // a pinch only continues from a fresh baseline.
        if(multitouch && zoomable && iTouchIndex > 0 && previousDistance != 0)
        {
            float currentDistance = (previousFrameTouchPositions[0] - iTouchPosition).magnitude;
            // Fingers spreading from 4 to 5 apart give 0.8, and with currentScale 1 the new scale
            // is 0.8, a smaller orthographic size and so a closer view.
            float scaleFactor = previousDistance / currentDistance;
            float scaleFactorToScale = scaleFactor * currentScale;

            if(scaleFactorToScale < minScale)
            {
                scaleFactorToScale = minScale;
                // At a limit the scale stops changing, and setting 1 here makes the multiplier
                // below exactly 1 so the gesture only pans by the midpoint's motion.
                scaleFactor = 1;
            }
            else if(scaleFactorToScale > maxScale)
            {
                scaleFactorToScale = maxScale;
                scaleFactor = 1;
            }

            Vector3 currentCenterPoint = (previousFrameTouchPositions[0] + iTouchPosition)/2.0f;

            // With scaleFactor 0.8 and new scale 0.8 the multiplier is (1.25 - 1) * 0.8 + 1 = 1.2,
            // so the camera moves by 1.2 times the new midpoint minus the old one, roughly keeping
            // the midpoint in place while zooming.
            Vector3 final = 
            currentPosition + 
            currentCenterPoint * 
            ((((1 / scaleFactor) - 1) * scaleFactorToScale) + 1) -
            previousCenterPoint;

            final.z = currentPosition.z;

            currentPosition = final; 
            previousCenterPoint = currentCenterPoint;

            mainCamera.orthographicSize = initialOrthographicSize * scaleFactorToScale;
            previousOrthographicSize = mainCamera.orthographicSize;
            
            screenEdgeX = mainCamera.orthographicSize * mainCamera.aspect;
            screenEdgeY = mainCamera.orthographicSize;

            currentScale = scaleFactorToScale;

            // Rolling the baseline forward makes each frame's zoom relative to the last frame, not
            // to the gesture start.
            previousDistance = currentDistance;
        }
        else
        {
            // Moves the camera against the finger, scaled by zoom so content tracks the finger at
            // any scale.
            Vector3 delta = iTouchPosition - (Vector3)previousFrameTouchPositions[iTouchIndex];

            Vector3 finalValues = currentPosition;

            if(moveableX)
            {
                finalValues.x -= delta.x * currentScale;
            }

            if(moveableY)
            {
                finalValues.y -= delta.y * currentScale;
            }

            currentPosition = finalValues;
            
        }
        // Clamps right away so later input in the same frame starts from a position inside the
        // bounds.
        CheckBounds();
    }
}

private void ChangeScaleTestMode()
{
	if(Application.isEditor || GameModel.isTestMode)
	{
		mainCamera.orthographicSize = initialOrthographicSize * testScale;
        screenEdgeX = mainCamera.orthographicSize * mainCamera.aspect;
        screenEdgeY = mainCamera.orthographicSize;
		currentScale = testScale;
	}
}

/// <summary>
/// Flings only for the last lifted finger and only if the gesture was allowed to move the camera.
/// </summary>
protected void TouchEnded(int iTouchIndex, Vector3 iTouchPosition)
{
	if(cameraFollowObject.rigidbody != null && Input.touchCount <= 1 && canMove)
	{
		// Speed is the distance since the last sample over the time since it was taken: a sample
		// at x 2, an end at x -1 and 0.3 s elapsed give 10, pushing the camera the opposite way
		// from the finger's motion.
		Vector3 moveVector = (((Vector3)previousTouchPositions[iTouchIndex] - iTouchPosition) / (PREVIOUS_POSITION_DELTA - prevPositionTimer)) ;
		

    	if(moveableX)
	    	if(moveVector.x != 0)
	    	{
	        	cameraFollowObject.rigidbody.AddForce(moveVector.x * moveForceFactor * Vector3.right, ForceMode.Impulse);
	    	}

		if(moveableY)
		    if(moveVector.y != 0)
		    {    
		        cameraFollowObject.rigidbody.AddForce(moveVector.y * moveForceFactor * Vector3.up, ForceMode.Impulse);
		    }
	}
    
	// Clears the pinch baseline so the next pinch must start from a new second-finger touch.
	previousDistance = 0;
}

public void StartFollowObject(GameObject newFollowObject)
{
    if(newFollowObject != null)
    {
        tmState = TouchManagerState.Following;
        tempFollowObject = newFollowObject;
    }
}

public void StopFollowObject()
{
    tmState = TouchManagerState.Normal;
    tempFollowObject = null;
}

private void FollowObject()
{
    // A destroyed target compares equal to null in Unity, so following falls back to normal input.
    if(tmState == TouchManagerState.Following && tempFollowObject != null)
    {
    	GoToPosition(tempFollowObject.transform.position);
    }
    else
    {
        tmState = TouchManagerState.Normal;
    }
}

public void GoToPosition(Vector3 newPosition)
{
	// Only draggable axes take the new value; the others keep the current position.
	Vector3 finalValues = currentPosition;

    if(moveableX)
    {
        finalValues.x = newPosition.x;
    }

    if(moveableY)
    {
        finalValues.y = newPosition.y;
    }

    currentPosition = finalValues;
    // Clearing velocity stops a fling from carrying the camera away from the requested position.
    cameraFollowObject.gameObject.rigidbody.velocity = Vector3.zero;
    CheckBounds();
}

public Vector3 GetLerpPosition()
{
    return lerpPosition;
}

public Vector3 GetCurrentPosition()
{
    return currentPosition;
}

public void GoToPosition(Vector3 newPosition, float lerpTime)
{
    if(lerpTime == 0.0f)
    {
        GoToPosition(newPosition);
    }

	Vector3 finalValues = currentPosition;

    if(moveableX)
    {
        finalValues.x = newPosition.x;
    }

    if(moveableY)
    {
        finalValues.y = newPosition.y;
    }

    // The target is stored and reached over the next frames by LerpCamera, which Update runs while
    // in the Lerping state.
    lerpPosition = finalValues;
    this.lerpTime = lerpTime;
    this.lerpTimer = 0.0f;
    tmState = TouchManagerState.Lerping;
    cameraFollowObject.gameObject.rigidbody.velocity = Vector3.zero;
}

private void LerpCamera()
{
    this.lerpTimer += Time.deltaTime;

    float progressPercent = 1.0f;
    
    if(lerpTimer < lerpTime)
    {
        progressPercent = lerpTimer / lerpTime;

        // Each frame moves from the current position toward the target by a growing fraction, so
        // with lerpTime 1 and 0.1 s frames the first step covers 10% of the rest and at 0.5 s half
        // of it.
        currentPosition = Vector3.Lerp(currentPosition, lerpPosition, progressPercent);
    }
    else
    {
        // When time runs out the state returns to Normal and the last position reached is kept.
        tmState = TouchManagerState.Normal;
    }

    CheckBounds();
}
	
public void SetCanTouch()
{
    this.touchEnabled = true;
}

public void SetCannotTouch()
{
    this.touchEnabled = false;
}

private void ZoomCamera()
{
    this.zoomTimer += Time.deltaTime;

    float progressPercent = 1.0f;
    
    if(zoomTimer < zoomTime)
    {
        // Size changes linearly: with initial size 10 and a zoom from scale 1 to 2 over 2 s, at
        // 0.5 s the size is 10 + 10 * 0.25 = 12.5.
        progressPercent = zoomTimer / zoomTime;

        mainCamera.orthographicSize = zoomFrom + zoomAmount * progressPercent;

        screenEdgeX = mainCamera.orthographicSize * mainCamera.aspect;
        screenEdgeY = mainCamera.orthographicSize;

		currentScale = mainCamera.orthographicSize / initialOrthographicSize;
    }
    else
    {
        if(Application.isEditor || GameModel.isTestMode)
            testScale = currentScale;
        tmState = TouchManagerState.Normal;

        // The town's pinch limit is only applied once its opening zoom has finished.
        if(initialTownZooming)
        {
            maxScale = townMaxScale;
            initialTownZooming = false;
        }
    }

    CheckBounds();
}

public void InitialTownZoom(float fromScale, float toScale, float maxScale, float zoomTime)
{
    initialTownZooming = true;
    townMaxScale = maxScale;
    ZoomCameraFromTo(fromScale, toScale, zoomTime);
}

    public void ZoomCameraFromTo(float fromScale, float toScale, float zoomTime)
    {
        float lastFrameOthographicSize = mainCamera.orthographicSize;
        
        // The start size is applied at once, and the parallax call below sees it as a size change
        // with zero movement.
        mainCamera.orthographicSize = fromScale * initialOrthographicSize;

        ZoomCameraTo(toScale, zoomTime);

        MoveParallaxObjects(currentPosition,
                            currentPosition,
                            lastFrameOthographicSize);
    }

public void ZoomCameraTo(float toScale, float zoomTime)
{
    zoomFrom = mainCamera.orthographicSize;
    this.zoomTime = zoomTime;
    zoomTimer = 0.0f;
    // A target scale is turned into a size difference; a zoomTime of 0 ends the zoom on the next
    // frame without changing the size.
    zoomAmount = toScale * initialOrthographicSize  - zoomFrom;
    tmState = TouchManagerState.Zooming;
}

    public void MoveParallaxObjects(Vector3 newCameraPosition,
                                    Vector3 lastCameraPosition,
                                    float lastFrameOthographicSize)
    {
        if(parallaxObjects != null)
            foreach(ParallaxObject parallaxObject in parallaxObjects)
            {
                if(parallaxObject == null)
                    continue;

                parallaxObject.updateCameraMove(newCameraPosition - lastCameraPosition);
                
                // Change of the scale ratio since last frame: sizes 10 to 12 with initial size 10
                // give 0.2.
                float orthographicSizeDiff  = (mainCamera.orthographicSize / initialOrthographicSize) -
                                              (lastFrameOthographicSize / initialOrthographicSize);

                if(parallaxObject != null && mainCamera != null && mainCamera.transform != null)
                if(parallaxObject.name != "Mountains")
                    parallaxObject.updateCameraScale(orthographicSizeDiff,
                                                    new Vector3(newCameraPosition.x,
                                                                newCameraPosition.y,
                                                                newCameraPosition.z));
            }
    }

void OnDestroy()
{
    // Removes the follow object when this component is destroyed, even if its game object stays.
    if(cameraFollowObject != null)
    	Destroy(cameraFollowObject);
}

}
