using UnityEngine;

/// <summary>
/// Destroys its object destroyTime seconds after it starts counting. The count runs only while
/// the component is enabled, so an effect can keep it disabled until it should begin to go.
/// </summary>
public class AutoDestroyObject : MonoBehaviour
{
	public float destroyTime = 2f;

	private float timeAlive = 0f;

	void Update()
	{
		timeAlive += Time.deltaTime;
		if (timeAlive >= destroyTime)
		{
			DestroyNow();
		}
	}

	/// <summary>
	/// Starts the count again with a new lifetime.
	/// </summary>
	public void ResetDestroyTimer(float iDestroyTime)
	{
		destroyTime = iDestroyTime;
		timeAlive = 0f;
	}

	public void DestroyNow()
	{
		enabled = false;
		Destroy(gameObject);
	}
}
