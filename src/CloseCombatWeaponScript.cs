/*
 * Attaches a melee weapon to its wielder while the character tracks its visuals separately. When
 * the weapon goes away, those visuals are taken down with a destroy animation.
 */
using UnityEngine;

public class CloseCombatWeaponScript : Weapon
{
  public ParticleSystem[] playPSOnAttack;

  public override void Activate(GameObject characterGO)
  {
    base.Activate(characterGO);

    transform.parent = characterGO.transform;
    // The visuals are unparented and handed to the character's TrackThisWeapon instead of
    // following this transform.
    weaponVisualsGO.transform.parent = null;
    characterGO.GetComponent<CharacterDirector>().TrackThisWeapon(weaponVisualsGO);
  }

  protected override void OnDestroy()
  {
    // During exit the visuals are destroyed at once, without the destroy animation or the base
    // cleanup.
    if (isExiting)
    {
      if (weaponVisualsGO != null)
      {
        Destroy(weaponVisualsGO);
      }
      return;
    }

    if (weaponVisualsGO != null)
    {
      weaponVisualsGO.transform.parent = null;

      CloseCombatSpriteContainer cscs = weaponVisualsGO.GetComponent<CloseCombatSpriteContainer>();
      if (cscs != null)
      {
        cscs.DestroyTheWeapon();
      }
      Destroy(weaponVisualsGO);
    }

    base.OnDestroy();
  }

  protected override void AttackCharacter(GameObject characterGO)
  {
    CharacterState cs = characterGO.GetComponent<CharacterState>();
    if (cs.characterLife != CharacterLife.Dead && cs.invincibilityTimer <= 0)
    {
      foreach (ParticleSystem ps in playPSOnAttack)
      {
        ps.Play();
      }
    }

    base.AttackCharacter(characterGO);
  }
}
