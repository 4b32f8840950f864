using UnityEngine;

/// <summary>
/// A weapon box on the track (tag "ItemBox"). Running through it gives a random weapon; when the
/// local player takes it, the box is gone from this screen and comes back after respawnTime.
/// </summary>
public class ItemBox : MonoBehaviour
{
	public GameObject boxVisuals;

	protected float respawnTime = 3f;

	public void CollectItemBox()
	{
		collider.enabled = false;
		boxVisuals.SetActive(false);

		CancelInvoke("RespawnItemBox");
		Invoke("RespawnItemBox", respawnTime);
	}

	protected void RespawnItemBox()
	{
		collider.enabled = true;
		boxVisuals.SetActive(true);
	}
}
