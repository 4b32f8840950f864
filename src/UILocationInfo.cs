/*
 * Holds the settings for sliding one UI element between an "in" and an "out" position: iPad
 * positions, an anchor, easing types, a delay and a duration.
 */
using UnityEngine;

public class UILocationInfo : MonoBehaviour {
	public enum Anchor {TopLeft = 1, TopCenter = 2, TopRight = 3, CenterLeft = 4, Center = 5, CenterRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9};
	
	public float delay;
	
	public Vector3 Pos_IN = Vector3.zero;
	public Vector3 Pos_OUT = Vector3.zero;	
	
	public Vector3 Pos_IN_IPAD = Vector3.zero;
	public Vector3 Pos_OUT_IPAD = Vector3.zero;	
	
	public Anchor anchor = Anchor.Center;
	
	public bool isOut { get; set; }
	
	public EZAnimation.EASING_TYPE InAnimationType = EZAnimation.EASING_TYPE.Spring;
	public EZAnimation.EASING_TYPE OutAnimationType = EZAnimation.EASING_TYPE.Spring;
	
	public float animDuration = 0.5f;
	
	// Use this for initialization
	public void Start () {
		// Every element counts as out from its first frame until other code clears isOut.
		isOut = true;
	}	
}
