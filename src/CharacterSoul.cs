using UnityEngine;

/// <summary>
/// Flies from the ragdoll back to its character and arrives as the time runs out.
/// </summary>
public class CharacterSoul : MonoBehaviour
{
	private GameObject character;
	private bool initialized;
	private float speed = 10f;
	private float timeleft = 1f;
	
	public void Initialize(GameObject character, float timeleft)
	{
		this.character = character;
		this.timeleft = timeleft;
		speed = (transform.position - character.transform.position).magnitude/timeleft;
		initialized = true;
	}
	
	protected void Update()
	{
		if (!initialized || character == null)
		{
			return;
		}
		
		timeleft -= Time.deltaTime;
		
		Vector3 dif = character.transform.position-transform.position;
		// Speed is worked out again every frame from the remaining distance and time, so the soul
		// still arrives on time if the character moves.
		speed = dif.magnitude/timeleft;
		
		// Destroyed once it would reach the character within this frame, or when the time is up.
		// This also keeps the timeleft division from running past zero.
		if (dif.sqrMagnitude < speed*speed*Time.deltaTime*Time.deltaTime || timeleft <= 0)
		{
			initialized = false;
			Object.Destroy(gameObject);
		}
		else
		{
			// Take character's position, minus soul's position and store in dif. Normalize dif, then multiply it by theappropriate
			// speed in order to travel towards the character.
			transform.position += dif.normalized * speed * Time.deltaTime;
		}
	}
}
