/*
 * A pooled ragdoll that plays a death reaction, fades, and later returns itself to its owner's
 * pool. Awake records each body part's rest pose and deactivates the object. PlayReaction
 * activates the ragdoll, starts the camera-distance check and the fade, and sets part velocities
 * according to the reaction type. Once the camera has moved far enough ahead,
 * CheckDistanceFromCamera restores the pose through ResetBodyPartPositions and enqueues the object
 * into owner.ragdollPool, so owner must be set by then. CreateSoulSoon instantiates soulPrefab, so
 * InitializeRagdolls must run before any soul is created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterRagdoll : MonoBehaviour
{
	#region Public Fields

	/// <summary>
	/// Scales the launch velocities and torque in PlayReaction and InheritVelocity. For example,
	/// the explode velocity (-6,20,1) becomes (-9,30,1.5).
	/// </summary>
	public const float GLOBAL_FORCE_MULT = 1.5f;
	public GameObject head;
	public GameObject body;
	public GameObject leftFoot;
	public GameObject rightFoot;
	public GameObject leftArm;
	public GameObject rightArm;
	public CharacterRagdollCollider pushScript;		// controls pushing horizontally
	public GameObject smokeTrailPSPrefab;

	#endregion

	#region Static Fields

	public static GameObject soulPrefab;

	#endregion
	
	#region Instance Fields

	public CharacterDirector owner;

	/// <summary>
	/// These rest-pose positions are captured in Awake and written back by ResetBodyPartPositions,
	/// so a reused ragdoll starts from its original shape.
	/// </summary>
	protected Vector3 headLocalPosition = Vector3.zero;
	protected Vector3 bodyLocalPosition = Vector3.zero;
	protected Vector3 leftFootLocalPosition = Vector3.zero;
	protected Vector3 rightFootLocalPosition = Vector3.zero;
	protected Vector3 leftArmLocalPosition = Vector3.zero;
	protected Vector3 rightArmLocalPosition = Vector3.zero;
	/// <summary>
	/// This is set in Awake to orthographicSize*aspect*4, which is two full view widths. With a
	/// size of 5 and an aspect of 1.5 it is 30 units.
	/// </summary>
	protected float requeueDistance;
	protected Transform cameraTransform;

	private const float soulTime = 0.5f;
	
	/// <summary>
	/// Holds every tk2dSprite under the ragdoll, gathered once in Awake. FadeRagdoll reads element
	/// 0, so the list must not be empty.
	/// </summary>
	private List<tk2dSprite> spriteList = new List<tk2dSprite>();
	private float createSoulTimer;
	#endregion

	#region Public Properties

	/// <summary>
	/// Holds components added during a reaction, such as BurnedReactionHelper.
	/// ResetBodyPartPositions destroys them.
	/// </summary>
	public List<Component> destroyList { get; private set; }
	
	#endregion

	#region Public Methods and Operators

	public static bool initialized = false;
	public static void InitializeRagdolls()
	{
		if (initialized) return;
		soulPrefab = Resources.Load("Prefabs/CharacterSoulPrefab") as GameObject;
	}

	#endregion

	#region Methods

	protected void Awake()
	{
		// Requires a main camera to exist when the ragdoll is created.
		requeueDistance = Camera.main.orthographicSize * Camera.main.aspect * 4;
		cameraTransform = Camera.main.transform;

		spriteList.AddRange(gameObject.GetComponentsInChildren<tk2dSprite>());
		foreach (tk2dSprite spr in spriteList)
		{
			// Each sprite moves 4.5 units along local z. Because Awake runs once per instance, the
			// offset is applied only once.
			spr.transform.localPosition = new Vector3(spr.transform.localPosition.x,
			                                          spr.transform.localPosition.y,
			                                          spr.transform.localPosition.z + 4.5f);
		}
		
		headLocalPosition = head.transform.localPosition;
		bodyLocalPosition = body.transform.localPosition;
		leftFootLocalPosition = leftFoot.transform.localPosition;
		rightFootLocalPosition = rightFoot.transform.localPosition;
		leftArmLocalPosition = leftArm.transform.localPosition;
		rightArmLocalPosition = rightArm.transform.localPosition;

		destroyList = new List<Component>();
		RemoveGOList = new List<GameObject>();
		// The ragdoll stays hidden until PlayReaction activates it.
		gameObject.SetActive(false);
	}

	protected void OnDestroy()
	{
		owner = null;
	}

	protected void CheckDistanceFromCamera()
	{
		float positionDif = cameraTransform.position.x - body.transform.position.x;
		// The difference is positive only when the camera is to the right of the body, so only
		// ragdolls that have been left behind are recycled.
		if (positionDif > requeueDistance)
		{
			ResetBodyPartPositions();
			gameObject.SetActive(false);
			// Cancels the repeating check started in PlayReaction before the object goes back to
			// the pool.
			CancelInvoke();
			owner.ragdollPool.Enqueue(gameObject);
		}
	}

	public void PlayReaction(ReactionID reactionID, Vector3 respawnPosition, Vector3 attackerPosition)
	{
		gameObject.SetActive(true);
		// The first distance check runs after 5 seconds and then repeats every second.
		InvokeRepeating("CheckDistanceFromCamera", 5.0f, 1.0f);
		StartCoroutine(FadeRagdoll());
		
		// These two reactions still activate, fade and recycle; they just receive no velocity.
		if (reactionID == ReactionID.NoReaction || reactionID == ReactionID.NoRagdoll)
		{
			return;
		}
		else if (reactionID == ReactionID.InheritVelocity)
		{
			InheritVelocity();
		}
		else if (reactionID == ReactionID.ExplodeAwayFrom)
		{
			Vector3 velocity = new Vector3(-6.0f * GLOBAL_FORCE_MULT, 20.0f * GLOBAL_FORCE_MULT, 1 * GLOBAL_FORCE_MULT);
			head.rigidbody.velocity = velocity;
			body.rigidbody.velocity = velocity;				
		}
		else if (reactionID == ReactionID.FlipUpwards)
		{
			Vector3 velocity = new Vector3(14.0f * GLOBAL_FORCE_MULT, 20.0f * GLOBAL_FORCE_MULT, 1 * GLOBAL_FORCE_MULT);
			// The head gets 10 less x than the body (11 against 21). The z-axis impulse of 64.5
			// spins the body.
			head.rigidbody.velocity = velocity + 10.0f * Vector3.left;
			body.rigidbody.velocity = velocity;
			body.rigidbody.AddTorque(Vector3.forward * 43.0f * GLOBAL_FORCE_MULT, ForceMode.Impulse);
		}
		else if (reactionID == ReactionID.HomingMissileReaction)
		{
			// Points from the attacker through the body. The speed of 55 is not scaled by
			// GLOBAL_FORCE_MULT.
			Vector3 forceDir = body.transform.position - attackerPosition;
			forceDir = forceDir.normalized;
			if (smokeTrailPSPrefab != null)
			{
				GameObject smokeTrailPS = (GameObject)Object.Instantiate(smokeTrailPSPrefab, body.transform.position, Quaternion.identity);
				smokeTrailPS.transform.parent = body.transform; 
			}

			// FadeRagdoll starts from the first sprite's current colour, so this darker tint fades
			// from about 0.52 down toward 0.33.
			SetColor(new Color(0.51953125f, 0.51953125f, 0.51953125f)); // (133, 133, 133)

			head.rigidbody.velocity = 55.0f * forceDir;
			body.rigidbody.velocity = 55.0f * forceDir;
		}
		else if (reactionID == ReactionID.Burn)
		{
			BurnedReactionHelper helper = gameObject.AddComponent<BurnedReactionHelper>();
			helper.SetRagdollScript(this);
			// Registering the helper means the next reset removes it. The motion itself comes from
			// the InheritVelocity branch.
			destroyList.Add(helper);
			
			PlayReaction(ReactionID.InheritVelocity, respawnPosition, attackerPosition);
		}
		else if (reactionID == ReactionID.SpearStickToRagdoll)
		{
			head.rigidbody.velocity = GLOBAL_FORCE_MULT * new Vector3(3.0f, 0.0f, 0.0f);
			body.rigidbody.velocity = GLOBAL_FORCE_MULT * new Vector3(20.0f, 0.0f, 0.0f);			
		}
	}

	/// <summary>
	/// Uses the class default soul travel time of 0.5 seconds.
	/// </summary>
	public void InitializeRagdollToCreateSoul(float deathTime, GameObject character)
	{
		StartCoroutine(CreateSoulSoon(deathTime, character, soulTime));
	}

	public void InitializeRagdollToCreateSoul(float deathTime, GameObject character, float soulTime)
	{
		StartCoroutine(CreateSoulSoon(deathTime, character, soulTime));
	}

	protected IEnumerator CreateSoulSoon(float deathTime, GameObject character, float soulTime)
	{
		// The soul spawns soulTime before deathTime, so with deathTime 3 and soulTime 0.5 it
		// appears after 2.5 seconds. If soulTime is greater than or equal to deathTime, the loop
		// is skipped and the soul spawns at once.
		createSoulTimer = deathTime - soulTime;
		while(createSoulTimer > 0.0f)
		{
			yield return null;
			createSoulTimer -= Time.deltaTime;
		}
		GameObject soul = (GameObject)Instantiate(soulPrefab, head.transform.position, Quaternion.identity);
		// Initialize sets the soul's speed so that it reaches the character within soulTime.
		soul.GetComponent<CharacterSoul>().Initialize(character, soulTime);

		MainCameraState currentCameraState = MainCameraScript.instance.cameraState;
		// The camera is not redirected once the race is ending or over.
		if (currentCameraState != MainCameraState.EndingRace && currentCameraState != MainCameraState.PostRace)
		{
			MainCameraScript.instance.SetCameraToFollowSoul(soulTime);
		}
	}

	public void EnablePlayerCollision(bool enabled)
	{
		// A ragdoll without a push collider ignores this call.
		if (pushScript != null)
		{
			pushScript.gameObject.SetActive(enabled);
		}
	}

	private List<GameObject> RemoveGOList;
	public void ResetBodyPartPositions()
	{
		// Destroys objects attached through ParentGOToRagdollHead or ParentGOToRagdollBody.
		for(int i = RemoveGOList.Count - 1; i >= 0; --i)
		{
			UnityEngine.Object.Destroy(RemoveGOList[i]);
		}

		for (int i = destroyList.Count - 1; i >= 0; --i)
		{
			Object.Destroy(destroyList[i]);
		}

		head.transform.localRotation = Quaternion.identity;
		body.transform.localRotation = Quaternion.identity;
		leftFoot.transform.localRotation = Quaternion.identity;
		rightFoot.transform.localRotation = Quaternion.identity;
		leftArm.transform.localRotation = Quaternion.identity;
		rightArm.transform.localRotation = Quaternion.identity;

		head.transform.localPosition = headLocalPosition;
		body.transform.localPosition = bodyLocalPosition;
		leftFoot.transform.localPosition = leftFootLocalPosition;
		rightFoot.transform.localPosition = rightFootLocalPosition;
		leftArm.transform.localPosition = leftArmLocalPosition;
		rightArm.transform.localPosition = rightArmLocalPosition;

		// White clears both the missile tint and the fade.
		SetColor(Color.white);
	}

	public void InheritVelocity()
	{
		Vector3 velocity = Vector3.zero;
		// Without an owner the velocity stays zero, so the parts simply fall.
		if (owner != null)
		{
			velocity = owner.characterState.velocity;
		}
		head.rigidbody.velocity = velocity * CharacterRagdoll.GLOBAL_FORCE_MULT;
		body.rigidbody.velocity = velocity * CharacterRagdoll.GLOBAL_FORCE_MULT;
	}

	public void SetColor(Color newColor)
	{
		foreach (tk2dSprite spr in spriteList)
		{
			spr.color = newColor;
		}
	}

	private IEnumerator FadeRagdoll()
	{
		yield return new WaitForSeconds(0.5f);
		// Each channel drops by deltaTime/2 per frame, so white reaches 0.33 in about 1.34
		// seconds. Because the loop condition uses &&, it stops as soon as any channel reaches the
		// target.
		Color currentColor = spriteList[0].color;
		Color targetColor = new Color(0.33f, 0.33f, 0.33f);
		float fadeTime = 2.0f;
		while (currentColor.r > targetColor.r && currentColor.g > targetColor.g && currentColor.b > targetColor.b)
		{
			float tickThisFrame = Time.deltaTime / fadeTime;
			if (currentColor.r > targetColor.r)
			{
				currentColor.r -= tickThisFrame;
			}
			if (currentColor.g > targetColor.g)
			{
				currentColor.g -= tickThisFrame;
			}
			if (currentColor.b > targetColor.b)
			{
				currentColor.b -= tickThisFrame;
			}

			foreach (tk2dSprite sprite in spriteList)
			{
				sprite.color = currentColor;
			}

			yield return null;
		}
	}

	public void ParentGOToRagdollHead(GameObject iGameObject)
	{
		// Objects parented here are destroyed on the next reset.
		iGameObject.transform.parent = head.transform;
        RemoveGOList.Add( iGameObject );
	}

	public void ParentGOToRagdollBody(GameObject iGameObject)
	{
		iGameObject.transform.parent = body.transform;
        RemoveGOList.Add( iGameObject );
	}

	#endregion
}
