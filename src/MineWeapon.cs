/*
 * Runs a networked land mine. `Start` reads creation time, owner view ID and weapon level from
 * Photon instantiation data, then moves the mine from the owner's position plus `spawnOffset` to
 * the spot where it was instantiated, within the part of `activationTime` left after network
 * delay. Arming snaps it there, enables its collider and, if ground lies below, slides it down and
 * parents it to that ground. A client whose own character touches the mine damages it directly and
 * asks the mine's owner to network-destroy it. `OnDestroy` then runs an area attack on each client
 * that did not resolve the hit itself.
 */
using System.Collections;
using UnityEngine;

public class MineWeapon : Weapon
{
	/// <summary>
	/// The position at `Awake`, where the mine was instantiated, and where it lands when armed.
	/// </summary>
	protected Vector3 properPosition;

	public GameObject explosionPrefab;

	public double activationTime = 0.75;

	protected float activationTimer = 0.75f;

	public float attackRadius = 8f;

	protected Vector3 groundCollider = new Vector3(2.6f, 1.2f, 1f);

	/// <summary>
	/// Layer mask used by both downward raycasts that look for ground.
	/// </summary>
	protected int layerMask = 2048;

	/// <summary>
	/// Set when this client already applied the direct hit, so `OnDestroy` skips the area attack
	/// here.
	/// </summary>
	protected bool resolvedHitLocally;

	protected override void Awake()
	{
		base.Awake();
		this.properPosition = base.transform.position;
	}

	protected virtual void Start()
	{
		object[] instantiationData = base.GetComponent<PhotonView>().instantiationData;
		double timeAtCreation = (double)instantiationData[0];
		this.ownerViewID = (int)instantiationData[1];
		this.weaponLevel = (int)instantiationData[2];
		GameObject characterGOByViewID = RaceController.instance.GetCharacterGOByViewID(this.ownerViewID);
		base.transform.position = characterGOByViewID.transform.position + this.spawnOffset;
		// Remaining arming time after network lag: with 0.75 and a creation 0.2 s ago it becomes
		// 0.55. If the delay is 0.75 s or more, the mine arms at once.
		this.activationTimer = (float)(this.activationTime - (PhotonNetwork.time - timeAtCreation));
		this.weaponVisualsGO.SetActive(true);
		SoundController.instance.PlaySound(this.playSoundOnActivate, base.gameObject);
		if (this.activationTimer <= 0f)
		{
			ActivateMine(this.properPosition);
		}
		else
		{
			StartCoroutine(ActivationAnimation(characterGOByViewID.transform.position + this.spawnOffset));
		}
	}

	protected IEnumerator ActivationAnimation(Vector3 startPosition)
	{
		float idealSpeed = 8.6f;
		Vector3 distance = startPosition - this.properPosition;
		float arcTime = 0f;
		float timeAtStartArc = this.activationTimer;
		// If the gap is too long to cover at 8.6 per second in the time left, the mine slides
		// straight. With 0.55 s it reaches only 4.73, so a gap of 5 goes straight.
		bool dontArc = distance.magnitude >= this.activationTimer * idealSpeed;
		if (!dontArc)
		{
			// `arcTime` is the time left after the final vertical drop of distance.y / 8.6
			// seconds. The arc's height is 8.6 times that.
			arcTime = this.activationTimer - distance.y / idealSpeed;
		}
		float arcDistance = idealSpeed * arcTime;
		while (this.activationTimer > 0f)
		{
			if (dontArc)
			{
				yield return null;
				this.activationTimer -= Time.deltaTime;
				// The timer ratio falls from 1 to 0, so the mine moves linearly from start to its
				// proper position.
				base.transform.position = this.properPosition + this.activationTimer / timeAtStartArc * (startPosition - this.properPosition);
				continue;
			}
			yield return null;
			this.activationTimer -= Time.deltaTime;
			Vector3 newPosition = this.properPosition;
			// x moves linearly over the whole animation.
			newPosition.x += distance.x * (this.activationTimer / timeAtStartArc);
			if (this.activationTimer <= distance.y / idealSpeed)
			{
				// Final phase: y drops linearly from start height to proper height.
				newPosition.y += distance.y * (this.activationTimer / (distance.y / idealSpeed));
			}
			else
			{
				newPosition.y = startPosition.y;
				float upArcTime = distance.y / idealSpeed + arcTime / 2f;
				if (this.activationTimer > upArcTime)
				{
					// First half of the arc: the fraction grows from 0 to 1, so the mine rises by
					// `arcDistance` times sqrt(fraction). With a flat gap and 0.75 s, it peaks
					// 6.45 up at 0.375 s left.
					float fallLeft = (timeAtStartArc - upArcTime - (this.activationTimer - upArcTime)) / (timeAtStartArc - upArcTime);
					newPosition.y += arcDistance * Mathf.Sqrt(fallLeft);
				}
				else
				{
					float climbTime = distance.y / idealSpeed;
					// Second half: the fraction falls from 1 to 0, bringing the mine back to start
					// height before the final drop.
					float riseDone = (this.activationTimer - climbTime) / (upArcTime - climbTime);
					newPosition.y += arcDistance * Mathf.Sqrt(riseDone);
				}
			}
			base.transform.position = newPosition;
		}
		ActivateMine(this.properPosition);
		yield return null;
	}

	protected void ActivateMine(Vector3 properPosition)
	{
		// Arms the mine, then casts up to 50 down from 0.25 above to look for ground. Without a
		// hit, it stays armed where it is.
		this.weaponVisualsGO.GetComponent<tk2dSprite>().SetSprite("LandMineActive");
		base.transform.position = properPosition;
		this.weaponCollider.enabled = true;
		Ray ray = new Ray(properPosition + Vector3.up * 0.25f, Vector3.down);
		RaycastHit hitInfo;
		Physics.Raycast(ray, out hitInfo, 50f, layerMask);
		if ((bool)hitInfo.collider)
		{
			Vector3 groundPoint = base.transform.position - new Vector3(0f, 100f, 0f);
			if ((bool)hitInfo.collider)
			{
				groundPoint = hitInfo.point;
				StartCoroutine(SecondChanceToHitGround(groundPoint, hitInfo.collider.gameObject));
			}
		}
	}

	protected IEnumerator SecondChanceToHitGround(Vector3 newPos, GameObject newObject)
	{
		float idealSpeed = 8.6f;
		Vector3 direction = newPos - base.transform.position;
		int i = 0;
		// Steps toward the ground point at 8.6 per second until at or below its y. The 1000-frame
		// cap bounds the loop, and the mine attaches either way.
		while (i < 1000)
		{
			base.transform.position += direction.normalized * idealSpeed * Time.deltaTime;
			if (base.transform.position.y <= newPos.y)
			{
				base.transform.position = newPos;
				break;
			}
			yield return null;
			i++;
		}
		AttachToObject(newObject);
	}

	protected override void OnCollideCharacter(GameObject characterGO)
	{
		// Only the client that owns the touched character handles the hit, so the direct damage is
		// applied once.
		if (characterGO.GetPhotonView().isMine)
		{
			SoundController.instance.PlaySound(this.playSoundOnCollideCharacter, base.transform.position);
			if (this.explosionPrefab != null)
			{
				Object.Instantiate(this.explosionPrefab, base.transform.position, Quaternion.identity);
			}
			this.weaponVisualsGO.SetActive(false);
			AttackCharacter(characterGO);
			this.resolvedHitLocally = true;
			// Sent to all, but only the mine's owner acts on it. `PhotonNetwork.Destroy` then
			// removes the mine on every client, which triggers `OnDestroy`.
			base.gameObject.GetPhotonView().RPC("MineMasterDestroy", PhotonTargets.All);
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
	}

	protected override void OnCollideGround(GameObject groundGO)
	{
	}

	[RPC]
	public void MineMasterDestroy()
	{
		if (base.gameObject.GetPhotonView().isMine)
		{
			PhotonNetwork.Destroy(base.gameObject);
		}
	}

	protected override void OnDestroy()
	{
		// Skips explosion effects while `Weapon.isExiting` is set.
		if (Weapon.isExiting)
		{
			return;
		}
		if (!this.resolvedHitLocally)
		{
			DoAOEAttack();
		}
		base.OnDestroy();
		ShakeCamera(1f, 1f);
	}

	protected void DoAOEAttack()
	{
		if (this.explosionPrefab != null)
		{
			Object.Instantiate(this.explosionPrefab, base.transform.position, Quaternion.identity);
		}
		// Attacks every collider tagged "Character" within `attackRadius` of the mine.
		Collider[] collidersInRadius = Physics.OverlapSphere(base.transform.position, this.attackRadius);
		foreach (Collider collider in collidersInRadius)
		{
			if (collider.gameObject.tag == "Character")
			{
				AttackCharacter(collider.gameObject);
			}
		}
	}

	private void AttachToObject(GameObject go)
	{
		// Expects a `BoxCollider`, resized to the ground footprint. Simulation and the rigidbody
		// are removed so the mine stays put.
		BoxCollider boxCollider = (BoxCollider)base.collider;
		boxCollider.size = this.groundCollider;
		this.simulate = false;
		base.gameObject.rigidbody.velocity = default(Vector3);
		Object.Destroy(base.gameObject.rigidbody);
		Ray ray = new Ray(base.transform.position + Vector3.up * 2f, Vector3.down);
		RaycastHit hitInfo;
		// Casts up to 10 down from 2 above, then snaps to the hit, copies its rotation and becomes
		// its child so it moves with that ground.
		if (Physics.Raycast(ray, out hitInfo, 10f, this.layerMask))
		{
			base.transform.position = hitInfo.point;
			base.transform.rotation = hitInfo.collider.transform.rotation;
			base.transform.parent = hitInfo.transform;
			if (hitInfo.collider.tag == "StageGroundEdge")
			{
				// On a stage edge, sets the local position to the edge's bounds half-height above
				// the origin, keeping local z.
				base.transform.localPosition = Vector3.up * hitInfo.collider.bounds.extents.y + Vector3.forward * base.transform.localPosition.z;
			}
		}
	}
}
