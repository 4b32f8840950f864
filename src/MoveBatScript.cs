/*
 * Moves an object back and forth horizontally while it bobs vertically on a sine wave. Movement
 * starts when a network start time arrives through the stage sync delegate and PhotonNetwork.time
 * reaches it, or straight away in Start if the race is already counting down. After delayTime runs
 * out, each leg lasts moveTimeX seconds. At the end of a leg the direction reverses, the object
 * pauses for pauseTime and the image can be mirrored.
 */
using UnityEngine;

public class MoveBatScript : MonoBehaviour {
	public float delayTime;
	public float moveTimeX;
	public float moveTimeY;
	public float pauseTime;
	public Vector2 moveVec;
	public bool flipImage;

	private bool started;
	private bool firstRound;
	private double startTime;
	private float currentMoveTimeX;
	private float currentMoveTimeY;
	private float currentPauseTime;
	private Vector2 currentMoveVec;
	private float currentStep;
	private Vector2 origin;
	protected void Start() {
		currentMoveVec = moveVec;
		currentMoveTimeX = moveTimeX;
		currentMoveTimeY = moveTimeY;
		currentPauseTime = 0.0f;
		origin = transform.localPosition;

		// listen to changes from outside
		StageController.instance.syncStageObjectsDelegate += StartMove;

		// for hot join, check that we have already started...
		if(RaceController.instance.currentRaceState == RaceState.CountingDown) {
			started = true;
			firstRound = true;
		}
		
	}
	
	private void StartMove(double iTime) {
		startTime = iTime;
	}
	
	protected void Update() {
		
		if(!started) {
			// A startTime of zero means no start time has been received yet.
			if(startTime != 0 && PhotonNetwork.time >= startTime) {
				started = true;
				firstRound = true;
			}
		}

		if(started) {
			// The public delayTime is used up in place, so its inspector value is gone after the
			// start.
			if(delayTime > 0) {
				delayTime -= Time.deltaTime;
			}
			else if(currentPauseTime > 0) {
				currentPauseTime -= Time.deltaTime;
			}
			else if(currentMoveTimeX <= 0) {
				currentPauseTime = pauseTime;
				currentMoveTimeX = moveTimeX;
				currentMoveVec *= -1.0f;

				// special exception for first round
				if(firstRound) {
					// The first leg starts at the origin and covers moveVec.x. Later legs cover
					// double that, so with moveVec.x = 4 the path runs 0 → 4 → -4 → 4.
					currentMoveVec *= 2; // make up for initial smoothing
					firstRound = false;
				}

				// flip the image!
				if(flipImage) {
					Vector3 scale = transform.transform.localScale;
					scale.x = -scale.x;
					transform.transform.localScale = scale;
				}
			}
			else {
				currentMoveTimeX -= Time.deltaTime;
				Vector3 loc = transform.localPosition;
				// y is reset to the origin every frame so the sine offset is applied afresh and
				// never accumulates.
				loc.y = origin.y;
				// Each frame adds deltaTime/moveTimeX of the leg, so a leg sums to
				// currentMoveVec.x.
				float incValueX = ((1.0f / (moveTimeX / Time.deltaTime)) * currentMoveVec.x);
				loc.x += incValueX;
				// The phase advances 360 degrees every moveTimeY seconds, and only while the
				// object is moving, not while it pauses.
				currentStep = (currentStep + ((1.0f / (moveTimeY / Time.deltaTime)) * 360.0f)) % 360.0f;
				// The amplitude comes from moveVec.y, so reversing and doubling currentMoveVec
				// never affects the bob.
				loc.y += Mathf.Sin(Mathf.Deg2Rad * currentStep) * moveVec.y;
				transform.localPosition = loc;
			}
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected void OnDestroy() {
		// stop listening to RFC
		StageController.instance.syncStageObjectsDelegate -= StartMove;
	}
}
