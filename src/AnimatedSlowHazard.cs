/*
 * Swaps the object's sprite through the listed images, one every playSpeed seconds, while the main
 * camera is within 100 units horizontally; otherwise it idles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimatedSlowHazard : SlowHazard {
	
	public List<string> images;
	public float playSpeed = 0.1f;
	private Transform camTran;
	
	// Use this for initialization
	public virtual void Start () {
		camTran = Camera.main.gameObject.transform;
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate() {
		while(true) {
			if(images.Count > 0 && Mathf.Abs(camTran.position.x-transform.position.x) < 100.0f) {
				foreach(string imageName in images) {
					GHTool.ChangeSprite(gameObject, imageName);
					yield return new WaitForSeconds(playSpeed);
				}
			} else {
				// Waiting here keeps the endless loop from spinning without yielding when the list
				// is empty or the camera is far away.
				yield return new WaitForSeconds(playSpeed);
			}
		}
	}
}
