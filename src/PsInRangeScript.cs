/*
 * Stops the child particle systems while the main camera is farther than distance along x, and
 * plays them again once it comes back in range.
 */
using UnityEngine;

public class PsInRangeScript : MonoBehaviour
{
	private Transform cameraTran;
	private ParticleSystem[] PSGO;
	/// <summary>
	/// Tracking the state means Play and Stop run only when the distance is crossed. At exactly
	/// distance neither branch fires and the state holds.
	/// </summary>
	private bool PSPlaying = true;
	
	public float distance = 100f;
	
	// Use this for initialization
	void Start ()
	{
		cameraTran = Camera.main.gameObject.transform;
		if(GetComponentsInChildren<ParticleSystem>() != null)
		{
			PSGO = GetComponentsInChildren<ParticleSystem>();
			if(Mathf.Abs(cameraTran.position.x - transform.position.x) > distance)
			{
				foreach(ParticleSystem temp in PSGO)
				{
					temp.Stop();
				}
				PSPlaying = false;
			}
		}
	}
	
	void Update()
	{
		if(cameraTran != null && PSGO != null)
		{
			if(!PSPlaying)
			{
				if(Mathf.Abs(cameraTran.position.x - transform.position.x) < distance)
				{
					foreach(ParticleSystem temp in PSGO)
					{
						temp.Play();
					}
					PSPlaying = true;
				}
			}
			else
			{
				if(Mathf.Abs(cameraTran.position.x - transform.position.x) > distance)
				{
					foreach(ParticleSystem temp in PSGO)
					{
						temp.Stop();
					}
					PSPlaying = false;
				}
			}
		}
	}
}
