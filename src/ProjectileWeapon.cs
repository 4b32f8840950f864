/*
 * Moves a projectile along a simple arc: constant rightward speed, with vertical speed starting at
 * launchUpVelocity and reduced by gravity every frame it simulates.
 */
using UnityEngine;

public class ProjectileWeapon : Weapon {
	
	public float horizontalSpeed = 45.0f;
	public float launchUpVelocity = 30.0f;
	/// <summary>
	/// Set from launchUpVelocity in Awake; subclasses may overwrite it before launch.
	/// </summary>
	protected float verticalVelocity;
	public float gravity = 20.0f;
	
	protected override void Awake () {
		base.Awake();
		
		verticalVelocity = launchUpVelocity;
	}
	
	protected override void Update () {
		
		if(!simulate){
			return;	
		}
		
		base.Update();
		
		// apply gravity to the vertical velocity
		verticalVelocity -= gravity * Time.deltaTime;
		//h = v dt
		Vector3 velocity = transform.position;
		velocity.x += horizontalSpeed * Time.deltaTime;
		velocity.y += verticalVelocity * Time.deltaTime;
		transform.position = velocity;
		
	}
	
	
}
