/*
 * A homing ice projectile whose particle object weaves on a sine wave around the projectile's
 * path. Each frame the visuals rotate to face the particle object's movement. Hitting the chosen
 * target tints it for slowDuration, plays effects, applies the base attack and destroys the
 * projectile, while any other character goes to AttackWeakened. On destroy, the particle object is
 * reparented to the current stage and both trail emitters are switched off.
 */
using UnityEngine;

public class IceMagicWeapon : HomingWeapon {

	private float sinTimer = 0f;
	public GameObject psObject;
	public float sinSpeed = 10f;
	private float verticalDivergence = 1f;
	private Vector3 lastPosition = Vector3.zero;

	public tk2dSprite weaponSprite;

	public ParticleSystem weaponTrailPS;
	public ParticleSystem weaponTrailPS2;

	/// <summary>
	/// Seeds lastPosition so the first frame's angle is measured from the spawn point.
	/// </summary>
	protected new void Start() {
		lastPosition = transform.position;
	}
	
	protected override void Update ()
	{
		base.Update ();
		if (!simulate)
			return;
		
		if (psObject != null) {
			sinTimer += Time.deltaTime * sinSpeed;
			psObject.transform.parent = gameObject.transform;
			// z is forced to 0, and y swings by at most verticalDivergence, which is 1 unit,
			// around the weapon.
			psObject.transform.position = new Vector3(gameObject.transform.position.x,
			                                          gameObject.transform.position.y + Mathf.Sin (sinTimer) * verticalDivergence,
			                                          0f);
			// Angle of the particle object's movement since last frame; e.g. dx 1 and dy 1 give 45
			// degrees, applied as the visuals' z rotation.
			float angle = Mathf.Atan2(psObject.transform.position.y - lastPosition.y, psObject.transform.position.x - lastPosition.x) * Mathf.Rad2Deg;
			weaponVisualsGO.transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
		
		// Stored after the angle is computed, so the next frame measures against this frame's
		// position.
		if (psObject != null) {
			lastPosition = psObject.transform.position;
		}
	}

	public override void Activate (GameObject characterGO, GameObject characterToAttack)
	{
		base.Activate (characterGO, characterToAttack);
		if (psObject != null) {
			psObject.SetActive(true);
		}
		// Reverses the hiding done in HomingWeapon.Activate.
		weaponVisualsGO.SetActive(true);
	}

	protected override void OnCollideCharacter (GameObject characterGO)
	{
		SoundController.instance.PlaySound(playSoundOnCollideCharacter, transform.position);
		// Only the chosen target gets the full attack and ends the projectile; any other character
		// it touches leaves it flying.
		if (characterGO == characterToAttack) {
			AttackCharacter(characterGO);

			if (explosionPS != null) {
				Instantiate(explosionPS, transform.position, Quaternion.identity);
			}

			Destroy(this.gameObject);
		}
		else {
			AttackWeakened(characterGO);
		}
	}

	protected override void AttackCharacter (GameObject characterGO)
	{
		var cd = characterGO.GetComponent<CharacterDirector>();
		// The tint lasts slowDuration; the other arguments are passed to ChangeColor as given.
		cd.characterColor.ChangeColor(new Color(0.4296875f, 0.7578125f, 1f), slowDuration, 1f, true);

		PlayAttackCharacterPS(characterGO, transform.position);
		base.AttackCharacter (characterGO);
	}

	public void AttackWeakened(GameObject characterGO) {
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// Skips the reparenting when no stage controller or current stage exists.
		if (StageController.instance != null && StageController.instance.currentStage != null) {
			psObject.transform.parent = StageController.instance.currentStage.transform;
		}

		weaponSprite.gameObject.SetActive(false);
		weaponTrailPS.enableEmission = false;
		weaponTrailPS2.enableEmission = false;
	}
}
