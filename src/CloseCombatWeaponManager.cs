/*
 * Manages a held melee weapon that gives its owner a speed buff and lasts only as long as that
 * buff. Depending on boostOnActivate, the buff is applied in Start or in Activate.
 * ActivateOneWeapon takes a pooled weapon, attaches it to the owner and starts a countdown that
 * Update uses to destroy it. DeactivateOnCharacterAttack, the owner finishing the race, or the
 * countdown running out each destroy the weapon.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloseCombatWeaponManager : WeaponManager
{
  public float boostAmount;
  public float boostRate;
  public float boostDuration;
  public bool boostOnActivate = true;

  protected GameObject theWeaponGO;
  protected float weaponDestroyTimer;
  protected bool runTimer = false;

  protected override void Start()
  {
    base.Start();

    if (ownerDirector != null)
    {
      ownerDirector.characterFinishedRaceDelegate += CharacterFinishedRaceHandler;

      // The sound plays from the thrown-item image if there is one, otherwise from the owner.
      SoundController.instance.PlaySound(soundOnFirstSiteEnum, thrownItemImage != null ? thrownItemImage : ownerDirector.gameObject);

      if (!boostOnActivate)
      {
        DoBoost();
      }
    }
  }

  void Update()
  {
    if (runTimer)
    {
      weaponDestroyTimer -= Time.deltaTime;
      if (weaponDestroyTimer <= 0)
      {
        Destroy(theWeaponGO);
      }
    }
  }

  protected override void DeactivateOnCharacterAttack()
  {
    // Stopping the timer first keeps Update from acting on the weapon being destroyed here.
    runTimer = false;
    Destroy(theWeaponGO);
    base.DeactivateOnCharacterAttack();
  }

  protected override void Activate()
  {
    if (boostOnActivate)
    {
      DoBoost();
    }

    base.Activate();
  }

  protected override void ActivateOneWeapon()
  {
    GameObject weaGO = weaponPool.Dequeue();

    Weapon wea = weaGO.GetComponent<Weapon>();
    wea.Activate(ownerCharacterGO);

    theWeaponGO = wea.gameObject;
    // With boostOnActivate, weapon and buff start in the same Activate call, so both end together.
    weaponDestroyTimer = GetBoostDuration(weaponLevel);
    runTimer = true;

    SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    if (ownerDirector != null)
    {
      ownerDirector.characterFinishedRaceDelegate -= CharacterFinishedRaceHandler;
    }
  }

  protected virtual void DoBoost()
  {
    if (ownerDirector == null ||ownerDirector.characterState == null)
    {
      return;
    }

    //owner director speed boost
    object[] parameters = new object[] {(int)ModifierType.Buff, GetBoostAmount(weaponLevel), GetBoostRate(weaponLevel), GetBoostDuration(weaponLevel)};
    // The buff is applied on this client only, through the getters, which return the inspector
    // values whatever the level.
    ownerDirector.characterState.AddSpeedModifierLocal(ModifierType.Buff, GetBoostAmount(weaponLevel), GetBoostRate(weaponLevel), GetBoostDuration(weaponLevel));
  }

  protected float GetBoostAmount(int level)
  {
    return boostAmount;
  }

  protected float GetBoostRate(int level)
  {
    return boostRate;
  }

  protected float GetBoostDuration(int level)
  {
    return boostDuration;
  }

  protected void CharacterFinishedRaceHandler(CharacterDirector cd)
  {
    Destroy(theWeaponGO);
  }

  public override Dictionary<string, object> GetWeaponManagerInfo()
  {
    Dictionary<string, object> baseInfo = base.GetWeaponManagerInfo();
    // Adds the three boost settings, keyed by stat name, to the info from the base manager.
    baseInfo[WeaponStatType.boostAmount.ToString()] = boostAmount;
    baseInfo[WeaponStatType.boostRate.ToString()] = boostRate;
    baseInfo[WeaponStatType.boostDuration.ToString()] = boostDuration;
    return baseInfo;
 }
}
