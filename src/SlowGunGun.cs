/*
 * Holds the muzzle flash that SlowGunWeaponManager emits on each shot.
 */
using UnityEngine;

public class SlowGunGun : MonoBehaviour {

	public ParticleSystem muzzleFlash;
}
