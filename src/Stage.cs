using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The root of a stage prefab: where the race starts and ends, the podium past the finish line, the
/// stage's theme and music. The camera zoom points and the parallax layers are the ones among the
/// stage's children; the zoom points are kept by increasing x, as the race camera reads them.
/// </summary>
public class Stage : MonoBehaviour
{
	public ThemeID theme;
	public Transform startPosition;
	public Transform finishLinePosition;
	public Podium podium;
	public AudioClip music;

	public List<CameraZoomTransform> cameraZoomTransforms { get; private set; }
	public List<ParallaxObject> parallaxObjects { get; private set; }

	void Awake()
	{
		cameraZoomTransforms = new List<CameraZoomTransform>(GetComponentsInChildren<CameraZoomTransform>());
		cameraZoomTransforms.Sort(delegate(CameraZoomTransform a, CameraZoomTransform b) {
			return a.transform.position.x.CompareTo(b.transform.position.x);
		});
		parallaxObjects = new List<ParallaxObject>(GetComponentsInChildren<ParallaxObject>());
	}

	/// <summary>
	/// The width the camera travels over, from the first zoom point to the last.
	/// </summary>
	public float GetLength()
	{
		if (cameraZoomTransforms.Count < 2)
			return 0f;
		return cameraZoomTransforms[cameraZoomTransforms.Count - 1].transform.position.x - cameraZoomTransforms[0].transform.position.x;
	}
}
