/*
 * Sets up a networked ball-and-chain attack that pre-creates one weapon per rival racer and, when
 * activated, sends each one at a different character. Start reads the spawn data, fills the pool,
 * subscribes to the owner's death and slowed events and starts the inherited activation timer.
 * Activate then drains that pool in character-list order, skipping the owner. OnDestroy removes
 * the subscriptions made in Start before handing off to the base cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BallAndChainManager : WeaponManager
{
  protected override void Start()
  {
    // Activate time
    object[] instData = photonView.instantiationData;
    // Instantiation data is positional: index 0 is the network time of creation, 1 the owner's
    // view ID and 2 the weapon level, and the casts throw if other types were packed.
    double timeOfInit = (double)instData[0];
    ownerViewID       = (int)instData[1];
    weaponLevel       = (int)instData[2];
    activationTime    = timeOfInit + timeToActivate;
    creationTime      = GetTimeToCreate(weaponLevel);

    ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);

    WeaponController.instance.RegisterWeaponManager(this);

    weaponPool = new Queue<GameObject>();

    // Create
    int charactersLeft = RaceController.instance.characterList.Count - 1;
    Debug.Log("Ball and chain will " + charactersLeft + " characters");
    // The count is the character list minus the owner, so four racers give three weapons; this
    // must match the non-owner entries Activate dequeues, or Dequeue throws on an empty queue.
    for (int i = 0; i < charactersLeft; i++)
    {
      GameObject weaGO = (GameObject)Instantiate(weaponPrefab);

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
    cd.characterDeathDelegate += HandleCharacterDeath;
    cd.characterSlowedDelegate += HandleCharacterSlowed;

    StartCoroutine(ActivateWeaponTimer());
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

    base.OnDestroy();
  }

  protected override void Activate()
  {
    foreach (CharacterState cs in RaceController.instance.characterList)
    {
      GameObject csgo = cs.gameObject;
      if (csgo.GetPhotonView().viewID == ownerViewID)
      {
        continue;
      }

      // Each non-owner character consumes one pooled weapon, in list order.
      GameObject BaCGO = weaponPool.Dequeue();

      BallAndChainWeapon bC = BaCGO.GetComponent<BallAndChainWeapon>();
      bC.Activate(csgo);
    }
  }
}
