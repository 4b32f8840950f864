/*
 * Bobs three child objects vertically at 12 radians per second. thing1 and thing3 move opposite
 * each other with unit amplitude, and thing2 runs a quarter cycle ahead of thing1.
 */
using UnityEngine;

public class SlowMagicAnimation : MonoBehaviour {

	public GameObject thing1;
	public GameObject thing2;
	public GameObject thing3;
	
	private float sinTimer = 0;
	
	private void Update () {
		
		sinTimer += 12 * Time.deltaTime;
		
		float sinVal = Mathf.Cos(sinTimer);
		float sinValCos = Mathf.Cos(sinTimer + Mathf.PI/2);
		
		thing1.transform.localPosition = sinVal * Vector3.up;
		thing2.transform.localPosition = sinValCos * Vector3.up;
		thing3.transform.localPosition = sinVal * Vector3.down;
	}
}
