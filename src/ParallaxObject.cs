/*
 * Moves a GameObject by a scaled share of the camera's motion to create parallax. Disabled axes
 * get no movement, and z is never shifted. Scaling first moves the object's pivot onto the camera
 * so that the scale grows around the camera.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour
{

	public float parallaxAmountX = 1;
	public float parallaxAmountY = 1;
	public float parallaxAmountScale = 1;

	public bool parallaxY = true;
	public bool parallaxX = true;

	public bool enablePrecalcualtion = true;

	public void updateCameraMove(Vector3 cameraDisplacement)
	{

		if (!parallaxX) cameraDisplacement.x = 0;
		if (!parallaxY) cameraDisplacement.y = 0;
		cameraDisplacement.z = 0;

		if (this != null && transform != null)
		{


			// For example, with parallaxAmountX 0.5, a camera move of 4 units right moves this
			// object 2 units right.
			cameraDisplacement.x *= parallaxAmountX;
			cameraDisplacement.y *= parallaxAmountY;

			transform.position += cameraDisplacement;
		}
	}

	public void updateCameraScale(float scaleDelta, Vector3 cameraPos)
	{
		if (this == null || transform == null) return;

		// Moving the parent to the camera and then adding the old offset back to each child leaves
		// the children's world positions unchanged.
		Vector3 cameraDisplacement = transform.position-cameraPos;
		transform.position = cameraPos;

		for ( int i = 0; i < transform.childCount; ++i)
		{
			if (transform.GetChild(i) == null || transform.GetChild(i).transform == null) continue;
			transform.GetChild(i).transform.position += cameraDisplacement;
		}
		// Only x and y scale grow, by scaleDelta times parallaxAmountScale.
		transform.localScale += new Vector3(1, 1, 0) * scaleDelta * parallaxAmountScale;

	}
	
	public void PrecalculateParallax(Vector3 cameraPosition)
	{
		if (!enablePrecalcualtion) return;

		// With an amount of 1 on an enabled axis, the object lands on the camera's coordinate for
		// that axis.
		Vector3 cameraDisplacement = cameraPosition - transform.position;
		cameraDisplacement.x *= parallaxAmountX;
		cameraDisplacement.y *= parallaxAmountY;
		cameraDisplacement.z = 0;

		if (!parallaxX) cameraDisplacement.x = 0;
		if (!parallaxY) cameraDisplacement.y = 0;

		transform.position += cameraDisplacement;
	}
	
}
