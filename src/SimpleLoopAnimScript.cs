/*
 * Cycles a tk2d sprite through imageNames, showing each one for cycleTime divided by the count, so
 * one full pass lasts cycleTime.
 */
using UnityEngine;
using System.Collections;

public class SimpleLoopAnimScript : MonoBehaviour {
	
	public string[] imageNames;
	
	public bool playOnStart = true;
	
	public float cycleTime = 1.0f;
	
	// Use this for initialization
	void Start () {
		StopCoroutine("LoopAnimation");
		StartCoroutine("LoopAnimation");
	}
	
	// Called when this GameObject is made visible
	void OnEnable() {
		// Stopping first keeps a single loop running when Start and OnEnable both fire.
		StopCoroutine("LoopAnimation");
		StartCoroutine("LoopAnimation");
	}
	
	IEnumerator LoopAnimation() {
	
		tk2dSprite image;
		
		image = gameObject.GetComponent<tk2dSprite>();
		
		// With no names there is nothing to show, so the coroutine ends.
		if (imageNames == null || imageNames.Length == 0)
			yield break;
		
		while (image != null) {
			
			for (int i = 0; i < imageNames.Length; i++) {
				image.SetSprite(imageNames[i]);
				
				yield return new WaitForSeconds(cycleTime / imageNames.Length);
			}
			
		}
		
	}
	
}
