/*
 * Plays a one-shot lightning effect: PlayLightning shows the bolt, plays the particles and starts
 * a coroutine that flips the bolt vertically each interval. The coroutine then removes the bolt,
 * stops the cloud, and destroys the whole object once the cloud's particles are gone.
 */
using UnityEngine;
using System.Collections;

public class Lightning : MonoBehaviour
{
	public ParticleSystem cloudPS;
	public tk2dSprite bolt;
	public ParticleSystem ps;

	public float lightningTime = 0.3f;
	public float alternatingInterval = 0.1f;

	public Vector3 normalScale = new Vector3(1f,1f,1f);
	public Vector3 flippedScale = new Vector3(1f,-1f,1f);

	private bool opposite;

	// Use this for initialization
	void Start ()
	{
		bolt.gameObject.SetActive(false);
	}

	public void PlayLightning ()
	{
		bolt.gameObject.SetActive(true);

		ps.Play();

		StartCoroutine ("AlternateLightning");
	}

	IEnumerator AlternateLightning ()
	{
		// The flip count truncates lightningTime / alternatingInterval, so 0.25 over 0.1 gives two
		// flips.
		for (int i =0 ; i < (int)(lightningTime / alternatingInterval); i++) 
		{
			yield return new WaitForSeconds(alternatingInterval);
			if (bolt!=null)
				bolt.scale = (opposite) ? flippedScale : normalScale;
			opposite = !opposite;
		}

		yield return new WaitForSeconds(alternatingInterval);

		Destroy (bolt.gameObject);
		cloudPS.Stop();

		while (cloudPS.IsAlive())
		{
			yield return null;
		}

		Destroy (this.gameObject);
	}
}
