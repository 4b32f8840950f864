using UnityEngine;

/// <summary>
/// A star on the track (tag "Coin"). A racer running through it gets its value in stars toward the
/// mount; when the local player takes it, it flies to the mount bar and is gone from this screen.
/// </summary>
public class CoinScript : MonoBehaviour
{
	public float value = 1f;

	public void CollectCoin()
	{
		RaceHUD.instance.mountBar.PlayCollectPS(transform.position);

		gameObject.SetActive(false);
	}
}
