/*
 * Raises or lowers the pointer two local units for mounting, and toggles its renderer.
 */
using UnityEngine;

public class PointerScript : MonoBehaviour
{
	public void GetOnMount()
	{
		transform.localPosition += 2f * Vector3.up;
	}
	
	public void GetOffMount()
	{
		transform.localPosition -= 2f * Vector3.up;
	}
	
	public void HidePointer()
	{
		renderer.enabled = false;
	}
	
	public void ShowPointer()
	{
		renderer.enabled = true;
	}
}
