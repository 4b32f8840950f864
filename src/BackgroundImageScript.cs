using UnityEngine;

/// <summary>
/// One image of a background layer. The layer lines its images up by their widths and puts each at
/// setY, or at a random height between minY and maxY.
/// </summary>
public class BackgroundImageScript : MonoBehaviour
{
	public float minY;
	public float maxY;
	public float setY;
	public bool useSetY;

	public float GetWidth()
	{
		return renderer.bounds.size.x;
	}
}
