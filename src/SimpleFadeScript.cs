/*
 * Makes a tk2d sprite's alpha pulse in a loop: it fades in over fadeInTime, holds for pauseTime1,
 * fades out over fadeOutTime, holds for pauseTime0, and repeats. The loop restarts each time the
 * object is enabled.
 */
using UnityEngine;
using System.Collections;

public class SimpleFadeScript : MonoBehaviour {
	
	public float pauseTime0;
	public float pauseTime1;
	
	public bool fadeOnStart = true;
	
	public int fadeSteps = 10;
	
	public float fadeInTime = 2.0f;
	public float fadeOutTime = 2.0f;
	
	// Use this for initialization
	void Start () {
		if (fadeOnStart) {
			// OnEnable calls Start too, so stopping by name first keeps only one Fade running.
			StopCoroutine("Fade");
			StartCoroutine("Fade");
		}
	}
	
	// Called when this GameObject is made visible
	void OnEnable() {
		Start();
	}
	
	IEnumerator Fade() {
		
		Color newColor;
		float alpha = 1.0f;
		
		while(true) {
			
			// Fade In
			for (int i = 0; i < fadeSteps; i++) {
				newColor = gameObject.GetComponent<tk2dSprite>().color;
				// Example: with fadeSteps 10, i runs from 0 to 9 and alpha goes 0, 1/9, ... up to
				// exactly 1. fadeSteps must be at least 2.
				alpha = (1.0f) * ((float)i / (fadeSteps - 1.0f));
				newColor.a = alpha;
				gameObject.GetComponent<tk2dSprite>().color = newColor;
				
				yield return new WaitForSeconds(fadeInTime / fadeSteps);
			}
			
			yield return new WaitForSeconds(pauseTime1);
			
			// Fade Out
			for (int i = 0; i < fadeSteps; i++) {
				newColor = gameObject.GetComponent<tk2dSprite>().color;
				alpha = (1.0f) - (1.0f) * ((float)i / (fadeSteps - 1.0f));
				newColor.a = alpha;
				gameObject.GetComponent<tk2dSprite>().color = newColor;
				
				yield return new WaitForSeconds(fadeOutTime / fadeSteps);
			}
			
			yield return new WaitForSeconds(pauseTime0);
		
		}
		
	}
	
}
