/*
 * Throws an object up and to the right on a simple ballistic arc while spinning it, then destroys
 * it after five seconds. Motion starts in Start when activateOnStart is set, or later when
 * Activate is called. Start also pauses any child animated sprite, so the object tumbles frozen on
 * one frame.
 */
using System;
using UnityEngine;

public class WeaponDestroyAnimation : MonoBehaviour
{
	private bool active;

	public bool activateOnStart = true;

	public float velocityY = 3.5f;

	public float velocityX = 10.5f;

	public float gravity = -30f;

	public float rotationSpeed = 200f;

	private float destroyTimer = 5f;

	private void Start()
	{
		this.active = this.activateOnStart;
		tk2dAnimatedSprite componentInChildren = base.GetComponentInChildren<tk2dAnimatedSprite>();
		if (componentInChildren != null)
		{
			componentInChildren.Pause();
		}
	}

	private void Update()
	{
		if (!this.active)
		{
			return;
		}
		Vector3 position = base.transform.position;
		// Velocity is updated before position. With the defaults the object rises for about 0.12 s
		// (3.5 / 30) before falling.
		this.velocityY += this.gravity * Time.deltaTime;
		position.y += this.velocityY * Time.deltaTime;
		position.x += this.velocityX * Time.deltaTime;
		base.transform.position = position;
		Vector3 eulerAngles = base.transform.rotation.eulerAngles;
		eulerAngles.z += this.rotationSpeed * Time.deltaTime;
		base.transform.rotation = Quaternion.Euler(eulerAngles);
		// The five-second clock only runs while active, so an object that is never activated is
		// not removed here.
		this.destroyTimer -= Time.deltaTime;
		if (this.destroyTimer < 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void Activate()
	{
		this.active = true;
	}
}
