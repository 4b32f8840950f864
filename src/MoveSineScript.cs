/*
 * Swings an object along moveVec around its starting local position, following a sine curve with
 * one full cycle every moveTime seconds. Motion starts once a synced network start time is
 * reached, or straight away if the race is already counting down, and then only after delayTime
 * runs out.
 */
using UnityEngine;

public class MoveSineScript : MonoBehaviour {
	public float delayTime;
	public float moveTime;
	public Vector2 moveVec;
	
	private bool started;
	private bool firstRound;
	private double startTime;
	private float currentStep;
	private Vector2 origin;
	
	protected void Start() {
		currentStep = 0.0f;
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
			if(startTime != 0 && PhotonNetwork.time >= startTime) {
				started = true;
			}
		}
		
		if(started) {
			if(delayTime > 0) {
				delayTime -= Time.deltaTime;
			}
			else {
				// The position is rebuilt from the origin every frame, so errors do not pile up.
				Vector2 loc = origin;
				// With moveTime = 2 and deltaTime = 0.02, the phase advances 3.6 degrees per
				// frame.
				currentStep = (currentStep + ((1.0f / (moveTime / Time.deltaTime)) * 360.0f)) % 360.0f;
				// Both axes share the same phase, so the object moves along the line between
				// origin-moveVec and origin+moveVec.
				loc.x += Mathf.Sin(Mathf.Deg2Rad * currentStep) * moveVec.x;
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
