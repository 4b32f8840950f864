using UnityEngine;

public class GlowScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	public float sineTime = 1.0f;
	public tk2dSprite glow;
	private float currentStep;
	
	// Update is called once per frame
	void Update () {
		float alpha = 0.0f;
		// Advances 360/sineTime degrees per second, so one pulse lasts sineTime seconds; alpha
		// stays between 0 and 1.
		currentStep = (currentStep+((1.0f/(sineTime/Time.deltaTime))*360))%360;
		alpha += (Mathf.Sin(Mathf.PI/180.0f*currentStep)*0.5f)+0.5f;
		
		Color tmpColor = Color.white;
		tmpColor.a = alpha;
		glow.color = tmpColor;
	}
		
}
