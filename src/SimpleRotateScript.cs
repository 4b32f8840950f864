/*
 * Rocks the object around z by snapping it to maxRotation, waiting briefly, then alternately
 * calling GHTool.RotateBy with the full span along -z and +z using the chosen easing. It restarts
 * whenever the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class SimpleRotateScript : MonoBehaviour {
	
	public float delayStart;
	
	public float maxRotation = 10.0f;
	public float timeToMax = 1.0f;
	
	public float minRotation = -10.0f;
	public float timeToMin = 1.0f;
	
	public EZAnimation.EASING_TYPE easingType;
	
	public bool rotateOnStart = true;
	
	// Use this for initialization
	void Start () {
		if (rotateOnStart) {
			StopCoroutine("Rotate");
			StartCoroutine("Rotate");
		}
	}
	
	// Called when this GameObject is made visible
	void OnEnable() {
		
		Start();
	}
	
	IEnumerator Rotate () {
		
		Quaternion startRotation = transform.localRotation;
		Vector3 startEuler = startRotation.eulerAngles;
		startEuler.z = maxRotation;
		startRotation.eulerAngles = startEuler;
		transform.localRotation = startRotation;
		
		yield return new WaitForSeconds(0.1f);
		
		while(true) {
			// The span is maxRotation minus minRotation, 20 degrees with the defaults. The extra
			// 0.01 s wait lets each tween run its full time before the next one starts.
			GHTool.RotateBy(gameObject, Vector3.back * (maxRotation - minRotation), timeToMin, 0.0f, easingType, null, null);
			yield return new WaitForSeconds(timeToMin + 0.01f);
		
			GHTool.RotateBy(gameObject, Vector3.forward * (maxRotation - minRotation), timeToMax, 0.0f, easingType, null, null);
			yield return new WaitForSeconds(timeToMax + 0.01f);
		}
	}
	
}
