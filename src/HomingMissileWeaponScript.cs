/*
 * A missile that flies right at constant speed while weaving on a sine wave around its launch
 * height. It explodes in an area attack when it reaches its target's x position or when its timer
 * runs out. Activate records the launch height and target, and picks a 2.5 s timer without a
 * target or 30 s with one. Update moves the missile and tilts its visuals along the wave. Touching
 * a character does nothing, so all damage comes from DoAOEAttack.
 */
using UnityEngine;

public class HomingMissileWeaponScript : Weapon {

	public float forwardSpeed = 30f;
	public float verticalDivergence = 4.2f;
	private float sinTimer = 0f;
	private float sinSpeed = 6f;
	private float yPosAtActivate;
	private GameObject characterToAttack;
	
	private float autoDestroyTimer;
	private float noTargetDestroyTime = 2.5f;
	private float targetDestroyTime = 30f;

	public float attackRadius = 6f;
	public GameObject explosionPrefab;

	public ParticleSystem[] psPlayOnActivate;

	public void Activate(GameObject characterGO, GameObject characterToAttack) {
		Activate(characterGO);
		yPosAtActivate = transform.position.y;
		this.characterToAttack = characterToAttack;

		if (characterToAttack == null) {
			autoDestroyTimer = noTargetDestroyTime;
		}
		else {
			autoDestroyTimer = targetDestroyTime;
		}

		foreach (var ps in psPlayOnActivate) {
			ps.Play();
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if (!simulate)
			return;

		autoDestroyTimer -= Time.deltaTime;
		if (autoDestroyTimer <= 0f) {
			DoAOEAttack();
		}

		if (characterToAttack != null) {
			// The missile only moves in +x, so reaching the target's x means it has caught up.
			if (transform.position.x >= characterToAttack.transform.position.x) {
				DoAOEAttack();
			}
		}


		sinTimer += Time.deltaTime * sinSpeed;
		Vector3 pos = transform.position + forwardSpeed * Time.deltaTime * Vector3.right;
		// Height is set absolutely rather than accumulated; e.g. launch y 1 with sinTimer at π/2
		// gives y 1 + 4.2 = 5.2.
		pos.y = yPosAtActivate + Mathf.Sin(sinTimer) * verticalDivergence;
		transform.position = pos;


		// Cos is the slope of the Sin used for height, so this vector roughly follows the
		// direction of travel along the wave.
		Vector3 v = new Vector3(1f, Mathf.Cos(sinTimer), 0f);
		Quaternion q = Quaternion.LookRotation(v, new Vector3(0f, 0f, -1f));
		// Zeroing x and y leaves only the z component, so the visuals tilt in the screen plane.
		q.x = 0f;
		q.y = 0f;
		weaponVisualsGO.transform.rotation = q * Quaternion.AngleAxis(90f, Vector3.forward);
	}

	/// <summary>
	/// Empty override: a direct hit deals no damage; only the area attack does.
	/// </summary>
	protected override void OnCollideCharacter(GameObject characterGO) {
	}
	
	protected void DoAOEAttack() {
		if (explosionPrefab != null) {
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		}
		// Every Character-tagged collider within attackRadius is attacked, and the camera shakes
		// once per hit.
		Collider[] cols = Physics.OverlapSphere(transform.position, attackRadius);
		foreach (var col in cols) {
			if (col.gameObject.tag == "Character") {
				AttackCharacter(col.gameObject);
				ShakeCamera(0.6f, 1.5f);
			}
		}
		Destroy(gameObject);
	}
}
