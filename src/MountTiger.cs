/*
 * Spawns a trail of fire patches under the mount during its attack and applies a networked
 * slow-and-burn effect to characters it hits. StartAttack plays the fire sound, turns off the
 * mount's own collider and begins calling CreatePatch every timeBetweenPatches seconds until
 * StopAttack cancels it. CreatePatch raycasts straight down from patchSpawn against a single layer
 * and places a patch on whatever it hits, spacing the patches out. Patches relay their trigger
 * entries back through OnPatchTriggerEnter into the base class trigger handling. AttackCharacter
 * runs only on the client that owns the victim, and an RPC then runs InvokeMountMethod on every
 * client to show the effects.
 */
using UnityEngine;

public class MountTiger : Mount {
	public GameObject firePatchPrefab;
	public GameObject attachFirePSPrefab;

	public Transform patchSpawn;
	public float patchLifetime;

	protected Vector3 attackVector;

	public AudioClip fireSound;

	protected Color burnedColor = new Color(0.3f,0.3f,0.3f);

	protected float killAfter = 1.0f;
	protected float attackAngle = 180.0f;
	protected float attackDistance = 3.0f;

	protected float timeBetweenPatches = 0.05f;
	protected float distanceBetweenPatches = 1.0f;
	protected Vector2 lastPatchPosition = Vector2.zero;

	protected int layerMask = 1 << 11;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// Rotating Vector3.up by 180 degrees about z gives (0,-1,0), so with attackAngle at 180
		// the patch ray points straight down.
		attackVector = Quaternion.Euler(0.0f, 0.0f, attackAngle) * Vector3.up;
	}

	/// <summary>
	/// Start the attack.
	/// </summary>
	protected override void StartAttack() {
		base.StartAttack();

		SoundController.instance.PlaySound(fireSound, gameObject);
		collider.enabled = false;
		// A zero delay creates the first patch at once, then one every 0.05 s.
		InvokeRepeating("CreatePatch", 0.0f, timeBetweenPatches);
	}

	/// <summary>
	/// Stop the attack.
	/// </summary>
	protected override void StopAttack() {
		base.StopAttack();
		CancelInvoke("CreatePatch");
	}
	
	/// <summary>
	/// When someone enters our attack radius.
	/// </summary>
	protected override void AttackCharacter(CharacterDirector player) {
		// Only the client that owns the victim goes on, so the RPC and the delayed kill are issued
		// once per hit.
		if(player == null || !player.photonView.isMine) {
			return;
		}
		// InvokeMountMethod checks index 1 for "Tiger" and reads the victim's view ID from index
		// 2.
		string[] param = new string[] {
			ownerPlayer.photonView.viewID.ToString(),
			"Tiger",
			player.photonView.viewID.ToString()
		};
		// PhotonTargets.All includes the sender, so the owning client also runs the slow, tint and
		// fire effect.
		player.photonView.RPC("InvokeMountMethod", PhotonTargets.All, param);
		SoundController.instance.PlaySound(attackCharacterSound, gameObject);
		
		// Kill character after a bit
		DelayAttackScript dys = player.gameObject.AddComponent<DelayAttackScript>();
		dys.AttackWithMount(this, killAfter);
		player.DestroyOnDeathList.Add(dys);
		
		// Slow character for a while
		player.DisableActions(mountSlowAttackDuration, false, false, true);
	}
	
	/// <summary>
	/// Invokes the mount method.
	/// </summary>
	public override void InvokeMountMethod(string[] param) {
		if(param.Length >= 3 && param[1] == "Tiger") {
			// System.Convert.ToInt32 throws if param[2] is not a number. A well-formed ID that is
			// not in playerList is ignored.
			int victimId = System.Convert.ToInt32(param[2]);
			if(RaceController.instance.playerList.ContainsKey(victimId)) {
				CharacterDirector victim = RaceController.instance.playerList[victimId];
				victim.characterState.AddSpeedModifierLocal(ModifierType.Debuff, mountSlowAttackAmount, mountSlowAttackDecceleration, mountSlowAttackDuration);
				victim.characterColor.ChangeColor(burnedColor, mountSlowAttackDuration, 1.0f, true);
				// The fire effect is parented to the victim so it follows them, and it is
				// destroyed after the slow duration.
				GameObject fireGO = Instantiate(attachFirePSPrefab, victim.transform.position, Quaternion.identity) as GameObject;
				fireGO.transform.parent = victim.transform;
				fireGO.AddComponent<AutoDestroyObject>().destroyTime = mountSlowAttackDuration;
				victim.DestroyOnDeathList.Add(fireGO);
			}
		}
	}
	 
	/// <summary>
	/// Let's create a patch!
	/// </summary>
	protected void CreatePatch() {
		// raycast in direction of attackVec
		Vector3 raycastOrigin = patchSpawn.transform.position;
		// The origin's z is zeroed so the ray runs in the z=0 plane.
		raycastOrigin.z = 0.0f;
		Ray ray = new Ray(raycastOrigin, attackVector);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, attackDistance, layerMask)) {
			// force z position
			Vector3 hitPoint = hit.point;
			// The patch gets a fixed depth from the weapon z table instead of the hit surface's
			// depth.
			hitPoint.z = GHConst.WEAPON_ZEDS[3];
			// The squared distance is compared with distanceBetweenPatches. With the previous
			// patch at (0,0) and a hit at (0.8,0), 0.64 < 1, so no patch is made.
			// lastPatchPosition starts at zero, so a first hit within one unit of the world origin
			// is also skipped.
			if(((Vector2)hitPoint-lastPatchPosition).sqrMagnitude < distanceBetweenPatches) {
				return;
			}
			// The patch takes the rotation of the surface object it hit.
			Quaternion rotation = hit.collider.transform.rotation;
			// instantiate patch
			GameObject patchGO = Instantiate(firePatchPrefab, hitPoint, rotation) as GameObject;
			if(patchGO != null) {
				MountTigerFirePatch patchScript = patchGO.GetComponent<MountTigerFirePatch>();	
				if(patchScript != null) {
					patchScript.Initialize(this, patchLifetime);
				}
				// parent with hit
				patchGO.transform.parent = hit.transform;
				
				// On edge pieces the patch is recentred on its parent, with local x set to 0 and
				// local y set to the collider's half-height. Its z is kept.
				if (hit.collider.tag == "StageGroundEdge") {
					// grass needs to be over top ground...
					patchGO.transform.localPosition =
						(Vector3.up * hit.collider.bounds.extents.y)
						+ (Vector3.forward * patchGO.transform.localPosition.z);
				}

				// The world position is stored after the edge adjustment, so the next spacing
				// check measures from where the patch actually sits.
				lastPatchPosition = patchGO.transform.position;
			}
		}
	}

	/// <summary>
	/// Pass triggerenter from patches to our character detection! 
	/// </summary>
	public void OnPatchTriggerEnter(Collider collider) {
		OnTriggerEnter(collider);
	}
}
