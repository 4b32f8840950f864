using UnityEngine;

/// <summary>
/// A hazard that turns around its z axis at spinSpeed degrees a second. Its angle follows the shared
/// network clock, so it stands the same on every racer's screen.
/// </summary>
public class SpinHazard : Hazard
{
	public float spinSpeed = 90f;

	private float startAngle;

	public virtual void Start()
	{
		startAngle = transform.localEulerAngles.z;
	}

	protected void Update()
	{
		float angle = startAngle + (float)((PhotonNetwork.time * spinSpeed) % 360.0);
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
}
