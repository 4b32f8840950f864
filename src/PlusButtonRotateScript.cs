/*
 * Periodically spins a plus button about its y axis while the player holds fewer than 200
 * diamonds.
 */
using UnityEngine;
using System.Collections;

public class PlusButtonRotateScript : MonoBehaviour
{
	public float rotationTime = 1f;
	private float currentRate;
	public float betweenTimeMin = 10f;
	public float betweenTimeMax = 20f;
	// Use this for initialization
	void Start ()
	{
		currentRate = Random.Range(betweenTimeMin, betweenTimeMax);
		// The repeat interval is drawn once here and stays fixed for the object's life.
		InvokeRepeating("RotateBen", 0f, Random.Range(betweenTimeMin, betweenTimeMax));
	}
	
	private void RotateBen()
	{
		if(PlayerModel.instance.playerCurrency.Diamonds < 200)
		{
			StartCoroutine(Rotate());
		}
	}
	
	private IEnumerator Rotate()
	{
		// The loop runs once, so four 179° turns happen in all, and the last one eases out. With
		// rotationTime 1 the waits total 0.4+0.5+0.4+1 = 2.3 s.
		for (int i = 0; i < 1; i++)
		{
			GHTool.RotateBy(gameObject, Vector3.up * 179f, rotationTime/2f);
			yield return new WaitForSeconds(rotationTime/2f - 0.1f);
			GHTool.RotateBy(gameObject, Vector3.up * 179f, rotationTime/2f);
			yield return new WaitForSeconds(rotationTime/2f);
		}
		GHTool.RotateBy(gameObject, Vector3.up * 179f, rotationTime/2f);
		yield return new WaitForSeconds(rotationTime/2f - 0.1f);
		GHTool.RotateBy(gameObject, Vector3.up * 179f, rotationTime, 0f, EZAnimation.EASING_TYPE.SinusoidalOut, null, null);
		yield return new WaitForSeconds(rotationTime/1f);
		//makes sure it ends at 0
		Quaternion ben = transform.localRotation;
		// Zeroing y snaps away the 4° shortfall left by turning 716°.
		Vector3 temp2 = ben.eulerAngles;
		temp2.y = 0f;
		ben.eulerAngles = temp2;
		transform.localRotation = ben;
	}
}
