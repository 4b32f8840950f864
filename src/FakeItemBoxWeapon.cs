/*
 * Places a fake item box that grows into place until a shared network activation time, then arms
 * its collider. A character that touches it while alive and not invincible is attacked and sees an
 * electric shock. The manager is then asked to disable the box on every client. DisableBox turns
 * off collisions and waits for the shock animation, tracked by isAnimating, before destroying the
 * box.
 */
using UnityEngine;
using System.Collections;

public class FakeItemBoxWeapon : Weapon
{
  public ParticleSystem electroShockPS;

  protected bool isAnimating;

  public void Activate(GameObject characterGO, double activationTime)
  {
    weaponVisualsGO.SetActive(true);
    SetWeaponZOnActivate(weaponVisualsGO, characterGO);

    StartCoroutine(ActivationAnimation(activationTime));
    SoundController.instance.PlaySound(playSoundOnActivate,transform.position);
  }

  protected IEnumerator ActivationAnimation(double activationTime)
  {
    // Remaining time is measured against PhotonNetwork.time so every client finishes growing at
    // the same moment.
    double timeToActivate = activationTime - PhotonNetwork.time;

    tk2dSprite sprite = weaponVisualsGO.GetComponent<tk2dSprite>();

    Vector3 spriteScale = sprite.scale;
    Vector3 spriteLocalPos = weaponVisualsGO.transform.localPosition;

    weaponVisualsGO.transform.localPosition = Vector3.zero;

    sprite.scale = Vector3.zero;

    while (PhotonNetwork.time < activationTime)
    {
      yield return null;

      // Fraction of the wait elapsed: with 2 seconds to go at the start and 0.5 left now,
      // (2-0.5)/2 = 0.75, so scale and offset are at 75%.
      double percentDone = (timeToActivate - (activationTime-PhotonNetwork.time))/ timeToActivate;

      Vector3 newSpriteScale = (float)percentDone * spriteScale;
      Vector3 newPos = (float)percentDone*spriteLocalPos;

      weaponVisualsGO.transform.localPosition = newPos;
      sprite.scale = newSpriteScale;
    }

    weaponVisualsGO.transform.localPosition = spriteLocalPos;
    sprite.scale = spriteScale;

    // Collision and simulation start only after the grow animation ends.
    weaponCollider.enabled = true;

    simulate = true;
  }

  override protected void OnCollideCharacter(GameObject characterGO)
  {
    CharacterState cs = characterGO.GetComponent<CharacterState>();
    if (cs.characterLife != CharacterLife.Dead && cs.invincibilityTimer <= 0)
    {
      SoundController.instance.PlaySound(playSoundOnCollideCharacter, transform.position);

      if (electroShockPS != null)
      {
        electroShockPS.Play();
        StartCoroutine(DoShakeAnimation());
      }

      AttackCharacter(characterGO);

      creatingWeaponManager.GetComponent<FakeItemBoxWeaponManager>().DisableFakeItemBoxEverywhere();
    }
  }

  protected IEnumerator DoShakeAnimation()
  {
    isAnimating = true;
    weaponVisualsGO.SetActive(false);
    
    while (electroShockPS.isPlaying)
    {
      yield return null;
    }

    isAnimating = false;
  }

  public void DisableBox()
  {
    weaponCollider.enabled = false;

    StartCoroutine(DestroySoon());
  }

  protected IEnumerator DestroySoon()
  {
    while (isAnimating)
    {
      yield return null;
    }

    Destroy(gameObject);
  }
}
