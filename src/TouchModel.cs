using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns this frame's touches into begin, move and end events by touch ID, and answers where a
/// touch is in a camera's world and whether it is on a collider.
/// </summary>
public class TouchModel : MonoBehaviour
{
	public static TouchModel instance;
	
	/// <summary>
	/// iPosition is the touch's screen position in pixels.
	/// </summary>
	public delegate void TouchEventDelegate(int iTouchID, Vector3 iPosition);
	public TouchEventDelegate touchBeginEvent;
	public TouchEventDelegate touchMoveEvent;
	public TouchEventDelegate touchEndEvent;
	
	// Last screen position of each touch, kept after it ends until the ID is used again.
	private Dictionary<int, Vector3> touchPositions = new Dictionary<int, Vector3>();
	
	void Awake()
	{
		instance = this;
	}
	
	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Vector3 position = touch.position;
			touchPositions[touch.fingerId] = position;
			
			if (touch.phase == TouchPhase.Began)
			{
				if (touchBeginEvent != null) touchBeginEvent(touch.fingerId, position);
			}
			else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				if (touchMoveEvent != null) touchMoveEvent(touch.fingerId, position);
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (touchEndEvent != null) touchEndEvent(touch.fingerId, position);
			}
		}
	}
	
	private Vector3 GetScreenPosition(int iTouchID)
	{
		Vector3 position;
		if (touchPositions.TryGetValue(iTouchID, out position))
		{
			return position;
		}
		return Vector3.zero;
	}
	
	public Vector3 GetWorldPosition(int iTouchID, Camera iCamera)
	{
		return iCamera.ScreenToWorldPoint(GetScreenPosition(iTouchID));
	}
	
	public bool IsColliderTouched(int iTouchID, Collider iCollider, Camera iCamera)
	{
		if (!touchPositions.ContainsKey(iTouchID))
		{
			return false;
		}
		Ray ray = iCamera.ScreenPointToRay(GetScreenPosition(iTouchID));
		RaycastHit hit;
		return iCollider.Raycast(ray, out hit, Mathf.Infinity);
	}
}
