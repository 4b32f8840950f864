/*
 * Takes CloseCombatWeaponManager's behaviour unchanged and adds no members.
 */
using UnityEngine;

public class TigerMagicWeaponManager : CloseCombatWeaponManager {
}
