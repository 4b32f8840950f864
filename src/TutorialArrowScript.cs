/*
 * Bobs the object up and down around its starting local position, at most 0.5 units either way,
 * repeating about every 2.1 seconds (2π / 3).
 */
using UnityEngine;

public class TutorialArrowScript : MonoBehaviour
{
	private Vector3 localPosAtStart;
	private float sinTimer;
	private Vector3 displacement = new Vector3(0, 0.5f, 0);
	private float sinSpeed = 3f;
	
	void Start()
	{
		localPosAtStart = transform.localPosition;
	}
	
	void Update()
	{
		sinTimer += sinSpeed*Time.deltaTime;
		
		transform.localPosition = localPosAtStart + Mathf.Sin(sinTimer) * displacement;
	}
}
