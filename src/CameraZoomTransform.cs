using UnityEngine;

/// <summary>
/// A point of a stage where the race camera has a given height and zoom. The camera blends between
/// neighbouring points by the tracked racer's x, so a stage lists them by increasing x.
/// </summary>
public class CameraZoomTransform : MonoBehaviour
{
	// The camera's orthographic size at this point; 10 is the race camera's own size.
	public float zoomLevel = 10f;
}
