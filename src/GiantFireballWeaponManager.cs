/*
 * Swaps in the alternate fireball prefab on Meadow and PirateBay stages when one is assigned, and
 * keeps the default prefab elsewhere or when none is set.
 */
using UnityEngine;

public class GiantFireballWeaponManager : WeaponManager
{
  public GameObject weaponPrefabForBrightStage;

  protected override void Awake()
  {
    base.Awake();

    ThemeID stageTheme = StageController.instance.currentStageTheme;
    if (stageTheme == ThemeID.Meadow || stageTheme == ThemeID.PirateBay)
    {
      if (weaponPrefabForBrightStage != null)
      {
        weaponPrefab = weaponPrefabForBrightStage;
      }
    }
  }
}
