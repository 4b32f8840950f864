/*
 * Drives one ball-and-chain projectile: it appears above a target, drops onto it over one second,
 * then tethers to the character and bounces under physics until it is flung away and destroyed.
 * Activate stores the target and subscribes to its death event; DoAttackAnimation hands off to
 * AttackCharacter, which starts DoPhysicsAndDestroyTimer, which ends in DestroyMe. The shared
 * characterDied flag is set by the death handler and stops both pending coroutines, while the
 * handler itself starts the destruction.
 */
using UnityEngine;
using System.Collections;

public class BallAndChainWeapon : Weapon
{
  public GameObject animatedSprite;
  public GameObject characterConnection;

  /// <summary>
  /// Set only by HandleCharacterDeath; both coroutines check it so they stop once the target dies.
  /// </summary>
  private bool characterDied = false;

  private GameObject attackingCharacter;

  public GameObject attackPSPrefab;

  private float timeToAttack = 1f;

  protected override void Awake()
  {
    base.Awake();

    // The tether stays hidden until AttackCharacter parents it to the hit character.
    characterConnection.SetActive(false);
  }

  public override void Activate(GameObject characterGO)
  {
    transform.position = characterGO.transform.position + spawnOffset;
    weaponVisualsGO.SetActive(true);
    SetWeaponZOnActivate(weaponVisualsGO, characterGO);
    animatedSprite.SetActive(false);

    attackingCharacter = characterGO;
    if (characterGO != null)
    {
      // Subscribing here lets the ball react if its target dies during the drop or while tethered.
      characterGO.GetComponent<CharacterDirector>().characterDeathDelegate += HandleCharacterDeath;
    }

    SoundController.instance.PlaySound(playSoundOnActivate,transform.position);
    StartCoroutine(DoAttackAnimation(characterGO));
  }

  protected IEnumerator DoAttackAnimation(GameObject characterToAttack)
  {
    float timer = timeToAttack;
    while (timer > 0f && !characterDied)
    {
      timer -= Time.deltaTime;
      // Height above the target falls linearly from 26 units to 1: with 0.5 of the 1 second left
      // the offset is 0.5*25+1 = 13.5 units up. It is recomputed from the target each frame, so
      // the ball follows a moving character.
      transform.position = characterToAttack.transform.position + (timer/timeToAttack)*25f*Vector3.up+Vector3.up;
      yield return null;
    }

    if (!characterDied)
    {
      AttackCharacter(characterToAttack);
    }
  }

  protected override void AttackCharacter(GameObject characterGO)
  {
    // The owner is skipped as a target unless collideOwner allows it.
    if (collideOwner || Extensions.GetPhotonView(characterGO.gameObject).viewID != ownerViewID)
    {
      animatedSprite.SetActive(true);
      weaponVisualsGO.GetComponent<tk2dSprite>().SetSprite("BallAndChainFlying");

      GameObject psGO = (GameObject)Instantiate(attackPSPrefab, transform.position+Vector3.up+Vector3.back, Quaternion.identity);
      psGO.transform.parent = characterGO.transform;

      CharacterDirector cd = RaceController.instance.playerList[Extensions.GetPhotonView(characterGO).viewID];
      // Only the client that owns the target applies the hit, so it is applied by a single client
      // rather than by every client running this weapon.
      if (cd != null && Extensions.GetPhotonView(characterGO).isMine)
      {
        cd.characterState.AttackCharacter(this, 1.0f);
      }

      characterConnection.SetActive(true);
      characterConnection.transform.parent = characterGO.transform;
      characterConnection.transform.localPosition = characterGO.GetComponent<CharacterDirector>().centerPoint.transform.localPosition+.1f*Vector3.forward;

      // Turning off the trigger and enabling gravity lets the ball fall and collide as a physics
      // body for the rest of its life.
      weaponCollider.isTrigger = false;
      this.rigidbody.useGravity = true;
      StartCoroutine(DoPhysicsAndDestroyTimer(slowDuration));

      PlayAttackCharacterPS(characterGO, transform.position);
    }
  }

  protected IEnumerator DoPhysicsAndDestroyTimer(float timeToDestroy)
  {
    float destroyTime = Time.time + timeToDestroy;
    while (Time.time < destroyTime && !characterDied)
    {
      // Every half second an impulse of 15 to 30 pushes the ball up and leftward (x from -1 to 0,
      // y from 0.5 to 1), so it jostles behind the tethered character until slowDuration runs out.
      this.rigidbody.AddForce(Random.Range(15f,30f)*new Vector3(Random.Range(-1f,0),Random.Range(.5f,1),0),ForceMode.Impulse);
      yield return new WaitForSeconds(.5f);
    }

    if (!characterDied)
    {
      DestroyMe();
    }
  }

  private void DestroyMe()
  {
    StartCoroutine(DestroyThis());
  }

  protected IEnumerator DestroyThis()
  {
    Destroy(characterConnection);
    // The chain is removed first, then the ball is flung up and left and destroyed one second
    // later.
    this.rigidbody.AddForce(35f*new Vector3(-1,1,0),ForceMode.Impulse);
    yield return new WaitForSeconds(1f);
    Destroy(gameObject);
    attackingCharacter.GetComponent<CharacterDirector>().characterDeathDelegate -= HandleCharacterDeath;
  }

  private void HandleCharacterDeath(CharacterDirector cd, ReactionID reaction, float deathTime)
  {
      characterDied = true;
      if (animatedSprite != null)
      {
        animatedSprite.SetActive(true);
      }
      weaponCollider.isTrigger = false;
      this.rigidbody.useGravity = true;
      weaponVisualsGO.GetComponent<tk2dSprite>().SetSprite("BallAndChainFlying");
      DestroyMe();
  }

  protected override void OnCollisionEnter(Collision collision)
  {
  }
}
