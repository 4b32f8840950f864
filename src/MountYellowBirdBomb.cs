using UnityEngine;

public class MountYellowBirdBomb : MonoBehaviour {
	public tk2dSprite bombSprite;
	public BoxCollider explosionCollider;
	public GameObject explosionPS;

	protected MountYellowBird mountScript;
	protected bool isFalling;
	protected bool hasExploded;
	protected Vector3 velocity = Vector3.zero;
	protected float gravity = -100.0f;
	protected float rotateSpeed;
	public AudioClip explodeSound;
	public Vector3 JayTransformer;
	/// <summary>
	/// Initialize the specified mountScript and bombCount.
	/// </summary>
	/// <param name="mountScript">Mount script.</param>
	/// <param name="bombCount">Bomb count.</param>
	public void Initialize(MountYellowBird mountScript, int bombCount) {
		this.mountScript = mountScript;
		Vector3 localJay = JayTransformer;
		// Each later bomb gets 3 units less x speed than the previous one (bomb 1 at -3, bomb 2 at
		// -6), so the bombs spread out.
		localJay.x = localJay.x - (bombCount * 3.0f);
		velocity = localJay;
		isFalling = true;
		rotateSpeed = Random.Range(-360.0f, 360.0f);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		if(isFalling) {
			transform.position += (velocity * Time.deltaTime);
			transform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
			// Velocity is updated after the move, which is explicit Euler integration with gravity
			// of -100.
			velocity.y += gravity * Time.deltaTime;
		}
	}

	/// <summary>
	/// When colliding with other objects.
	/// </summary>
	private void OnTriggerEnter(Collider collider) {
		if(!hasExploded) {
			// if collides with earth, explode
			if(collider.gameObject.layer == 11) {
				// Layer 11 is the same ground layer the tiger's raycast uses.
				DetonateBomb();
			}
			
			// stray rocks, asteroids and other characters
			if(collider.tag == "Character") {
				// if collides with owner, let it slide
				if(mountScript.ownerPlayer == collider.GetComponent<CharacterDirector>()) {
					return;
				}
				DetonateBomb();
				// explode when colliding
			}
		}
		else {
			// post explosion attacks
			if(collider.tag == "Character") {
				mountScript.BombAttackCharacter(collider);
			}
		}
	}

	/// <summary>
	/// Detonates the bomb.
	/// </summary>
	private void DetonateBomb() {
		isFalling = false;
		// make bomb invisible
		bombSprite.color = Color.clear;
		explosionCollider.enabled = true;
		// show explosion "blast"
		hasExploded = true;
		Invoke ("DelayedDestroy", 0.1f);
		Instantiate(explosionPS, transform.position, Quaternion.identity);
		SoundController.instance.PlaySound(explodeSound, transform.position);
	}

	/// <summary>
	/// Delayeds the destroy.
	/// </summary>
	private void DelayedDestroy() {
		Destroy(gameObject);
	}
}
