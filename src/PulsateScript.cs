using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scales the object up and back OSCIL times, pauses, and repeats until stopped.
/// </summary>
public class PulsateScript : MonoBehaviour
{
		public bool pulsateOnStart = false;
		public Vector3 SCALE_UP = new Vector3(1.1f, 1.1f, 1.1f);
		public Vector3 SCALE_ORIGINAL = new Vector3(1f, 1f, 1f);
		public float DUR_UP = 0.025f;
		public float DUR_ORIGINAL = 0.26f;
		public float WAIT_NEXT_OSCIL = 0.4f;
		public int OSCIL = 2;
	
		public bool isPulsating { get; private set; }
	
		// Use this for initialization
		void Start ()
		{
				if(pulsateOnStart)
				{
						StartPulsate();
				}
		}
		
		// METHODS
		public void StartPulsate()
		{
				// The flag stops a second coroutine from starting.
				if (!isPulsating)
				{
						isPulsating = true;
						// Started by name so that StopCoroutine with the same name can stop it.
						StartCoroutine ("PulsateAction");
				}
		}
		
		public void StopPulsate()
		{
				if (isPulsating)
				{
						isPulsating = false;
			// Stopping partway leaves the current scale tween running, so the object may not end
			// at SCALE_ORIGINAL.
			StopCoroutine ("PulsateAction");
				}
		}
		
		private IEnumerator PulsateAction()
		{
				while(true)
				{
						//Make the gameObject pulsate (up and down) OSCIL times.
						for (int i = 0; i < OSCIL; i++)
						{
								GHTool.ScaleTo(gameObject, SCALE_UP, DUR_UP);
								
								//Wait the duration of the previous action + 0.005 seconds.
								yield return new WaitForSeconds(DUR_UP + 0.005f);
								
								GHTool.ScaleTo(gameObject, SCALE_ORIGINAL, DUR_ORIGINAL);
								
								//Wait the duration of the previous action + 0.005 seconds.
								yield return new WaitForSeconds(DUR_ORIGINAL + 0.005f);
						}
		
				// With the defaults, one cycle lasts about 2 × (0.03 + 0.265) + 0.4 ≈ 0.99 s.
				yield return new WaitForSeconds(WAIT_NEXT_OSCIL);
		}
	}
}
