/*
 * Moves an object back and forth in a straight line along moveVec, pausing for pauseTime at each
 * end and optionally mirroring its image. The start is gated the same way as the bat mover: a
 * synced network start time, or the race already counting down when Start runs. Then delayTime
 * must run out before the first leg.
 */
using UnityEngine;

public class MoveLinearScript : MonoBehaviour {
	public float delayTime;
	public float moveTime;
	public float pauseTime;
	public Vector2 moveVec;
	
	private bool started;
	private bool firstRound;
	private double startTime;
	private float currentMoveTime;
	private float currentPauseTime;
	private Vector2 currentMoveVec;
	public bool flipImage;
	protected void Start() {
		currentMoveVec = moveVec;
		currentMoveTime = moveTime;
		currentPauseTime = 0.0f;
		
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
			// A startTime of zero means the sync delegate has not yet supplied a start time.
			if(startTime != 0 && PhotonNetwork.time >= startTime) {
				started = true;
				firstRound = true;
			}
		}

		if(started) {
			if(delayTime > 0) {
				delayTime -= Time.deltaTime;
			}
			else if(currentPauseTime > 0) {
				currentPauseTime -= Time.deltaTime;
			}
			else if(currentMoveTime <= 0) {
				currentPauseTime = pauseTime;
				currentMoveTime = moveTime;
				currentMoveVec *= -1.0f;
				
				// special exception for first round
				if(firstRound) {
					// The first leg runs from the origin to origin+moveVec. Later legs span
					// 2×moveVec, so the object swings between origin+moveVec and origin-moveVec.
					currentMoveVec *= 2; // make up for initial smoothing
					firstRound = false;
				}

				// flip the image!
				if(flipImage == true) {
					Vector3 scale = transform.transform.localScale;
					scale.x = -scale.x;
					transform.transform.localScale = scale;
				}
			}
			else {
				currentMoveTime -= Time.deltaTime;
				Vector3 loc = transform.localPosition;
				
				// Both axes advance by deltaTime/moveTime of the leg vector, so a full leg adds
				// currentMoveVec. The position is never reset to the origin.
				float incValueX = ((1.0f / (moveTime / Time.deltaTime)) * currentMoveVec.x);
				float incValueY = ((1.0f / (moveTime / Time.deltaTime)) * currentMoveVec.y);
				
				loc.x += incValueX;
				loc.y += incValueY;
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
