/*
 * Rains rocks down in endless bursts: Start launches a coroutine that waits a random delay, then
 * spawns a batch of randomly chosen rock prefabs above and behind this object and parents them to
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LavaQuakeScript : MonoBehaviour {

	public List<GameObject> rockPrefabs;

	public float quakeDelayMin = 10f;
	public float quakeDelayMax = 20f;

	public float quakeTime = 10f;
	public int numOfRocks = 10;
	public int rangeX = 20;

	public float quakeIntensity = 1f;
	public float quakeDecay = 0.01f;

	// Use this for initialization
	void Start () {
		StartCoroutine (Quake ());	
	}

	public IEnumerator Quake()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(quakeDelayMin, quakeDelayMax));
			for (int i = 0; i<numOfRocks; i++)
			{
				Vector3 startPos = this.transform.position;
				// This is the integer overload, so the offset is a whole number from -rangeX to
				// rangeX - 1.
				startPos.x += Random.Range (-rangeX, rangeX);
				startPos.y += 15f;
				startPos.z += 15.25f;

				GameObject rock = Instantiate(rockPrefabs [Random.Range (0, rockPrefabs.Count)], startPos, Quaternion.identity) as GameObject;
				rock.transform.parent = this.transform;
			}
		}
	}
}
