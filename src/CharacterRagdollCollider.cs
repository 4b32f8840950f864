/*
 * Pushes rigidBodyToPush when a collider tagged "Character" that has a CharacterState enters. The
 * pushed velocity is twice the character's velocity, and the collider stays off for its first 2
 * seconds.
 */
using UnityEngine;

public class CharacterRagdollCollider : MonoBehaviour
{
	#region Public Fields

	public Rigidbody rigidBodyToPush;

	#endregion

	#region Instance Fields

	protected float timeBeforeActive = 2.0f;
	protected float amplificationFactor = 2.0f;
	protected float maxVelocityX = 40.0f;
	protected float maxVelocityY = 10.0f;

	#endregion

	#region Methods

	protected void Awake()
	{
		collider.enabled = false;
	}

	protected void Start()
	{
		Invoke("EnableCollider", timeBeforeActive);
	}

	protected void EnableCollider()
	{
		collider.enabled = true;
	}

	protected void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Character" && rigidBodyToPush != null)
		{
			CharacterState characterState = collider.GetComponent<CharacterState>();
			if (characterState != null)
			{
				Vector3 newVelocity = characterState.velocity * amplificationFactor;
				// The caps only limit positive values, so (25,-8) becomes (40,-16).
				if (newVelocity.x > maxVelocityX)
				{
					newVelocity.x = maxVelocityX;
				}
				if (newVelocity.y > maxVelocityY)
				{
					newVelocity.y = maxVelocityY;
				}
				rigidBodyToPush.velocity = newVelocity;
			}
		}
	}

	#endregion
}
