/*
 * Detaches a close-combat weapon's sprite and starts its destroy animation at most once, whether
 * it is called directly or from OnDestroy outside of game exit.
 */
using UnityEngine;

public class CloseCombatSpriteContainer : MonoBehaviour
{
  public GameObject weaponSprite;

  private bool alreadyActivated = false;

  public void DestroyTheWeapon()
  {
    if (!alreadyActivated)
    {
      alreadyActivated = true;

      weaponSprite.transform.parent = null;

      WeaponDestroyAnimation wda = weaponSprite.GetComponent<WeaponDestroyAnimation>();

      if (wda == null)
      {
        weaponSprite.AddComponent<WeaponDestroyAnimation>();
      }
      else
      {
        wda.Activate();
      }
    }
  }

  void OnDestroy()
  {
    if (!Weapon.isExiting)
    {
      DestroyTheWeapon();
    }
  }

  void OnApplicationQuit()
  {
    // Marking it done on quit stops the OnDestroy calls during shutdown from starting the
    // animation.
    alreadyActivated = true;
  }
}
