/*
 * A close-combat weapon that adds nothing to its parent's attack behaviour.
 */
using UnityEngine;

public class ChainsawWeaponScript : CloseCombatWeaponScript
{

  protected override void AttackCharacter(GameObject characterGO)
  {
    base.AttackCharacter(characterGO);
  }

}
