/*
 * Creates the fake item box for one networked throw and activates it at once instead of waiting on
 * a timer. Start decodes the spawn data, fills the pool, subscribes to the owner's death and
 * slowed events and activates a box with the shared activation time. When a box is hit on any
 * client, DisableFakeItemBoxEverywhere sends an RPC so each client's manager disables its own box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FakeItemBoxWeaponManager : WeaponManager
{
  private FakeItemBoxWeapon theFakeItemBox;

  protected override void Start()
  {
    // Activate time
    object[] instData = photonView.instantiationData;
    // Index 0 is the network creation time, 1 the owner's view ID and 2 the weapon level.
    double timeOfInit = (double)instData[0];
    ownerViewID       = (int)instData[1];
    weaponLevel       = (int)instData[2];
    activationTime    = timeOfInit + timeToActivate;
    creationTime      = GetTimeToCreate(weaponLevel);

    ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);

    WeaponController.instance.RegisterWeaponManager(this);

    weaponPool = new Queue<GameObject>();

    // Create
    int charactersShot = GetNumberToCreate(weaponLevel);
    for (int i = 0; i < charactersShot; i++)
    {
      GameObject weaGO = (GameObject)Instantiate(weaponPrefab, transform.position, Quaternion.identity);

      weaponPool.Enqueue(weaGO);

      Weapon wea = weaGO.GetComponent<Weapon>();
      wea.Initialize(this, Extensions.GetPhotonView(ownerCharacterGO).viewID, weaponLevel);
      WeaponController.instance.RegisterWeapon(wea);

      if (i == 0)
      {
        SoundController.instance.PlaySound(soundOnFirstSiteEnum, ownerCharacterGO.transform.position);
      }
    }

    CharacterDirector cd = ownerCharacterGO.GetComponent<CharacterDirector>();
    if (cd != null)
    {
      cd.characterDeathDelegate += HandleCharacterDeath;
      cd.characterSlowedDelegate += HandleCharacterSlowed;
    }

    // Only the first pooled box is activated; any others that GetNumberToCreate asked for stay in
    // the pool.
    ActivateOneWeapon();
  }

  protected override void OnDestroy()
  {
    if (ownerCharacterGO != null)
    {
      CharacterDirector cd = ownerCharacterGO.GetComponent<CharacterDirector>();
      if (cd != null)
      {
        cd.characterDeathDelegate -= HandleCharacterDeath;
        cd.characterSlowedDelegate -= HandleCharacterSlowed;
      }
    }
  }

  protected override void ActivateOneWeapon()
  {
    GameObject weaGO = weaponPool.Dequeue();
    theFakeItemBox = weaGO.GetComponent<FakeItemBoxWeapon>();

    theFakeItemBox.Activate(ownerCharacterGO, activationTime);

    SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
  }

  public void DisableFakeItemBoxEverywhere()
  {
    // PhotonTargets.All includes the sender, so the hitting client disables its own box through
    // the same RPC path.
    photonView.RPC("DisableBox", PhotonTargets.All);
  }

  [RPC]
  public void DisableBox()
  {
    theFakeItemBox.DisableBox();
  }

  /// <summary>
  /// Does nothing, replacing the base reaction to an attack on the owner.
  /// </summary>
  protected override void DeactivateOnCharacterAttack()
  {

  }
}
