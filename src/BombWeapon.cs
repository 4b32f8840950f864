/*
 * Makes a projectile that explodes once on hitting ground or a hazard, attacking every object
 * tagged Character within attackRadius, shaking the camera and destroying itself; direct contact
 * with a character does nothing.
 */
using UnityEngine;

public class BombWeapon : ProjectileWeapon
{

  public float attackRadius = 7f;

  protected void DoAOEAttack()
  {
    Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackRadius);
    foreach (Collider collider in hitColliders)
    {
      if (collider.gameObject.tag == "Character")
      {
        AttackCharacter(collider.gameObject);
      }
    }

    ShakeCamera(1f, 1f);

    Destroy(gameObject);
  }

  override protected void OnCollideGround(GameObject groundGO)
  {
    if (simulate)
    {
      // Clearing simulate first stops a second collision in the same flight from exploding again.
      simulate = false;
      DoAOEAttack();
      PlayHitGroundOrHazardPS(groundGO, this.transform.position);
    }
  }

  override protected void OnCollideHazard(GameObject hazardGO)
  {
    if (simulate)
    {
      simulate = false;
      DoAOEAttack();
      PlayHitGroundOrHazardPS(hazardGO, this.transform.position);
    }
  }

  override protected void OnCollideCharacter(GameObject characterGO)
  {
  }
}
