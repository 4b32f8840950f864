/*
 * Flies a fireball on a ballistic arc, starting at 45 right and 8 up and losing 10 units of
 * vertical speed per second. It is destroyed once it falls steeply.
 */
using UnityEngine;
using System.Collections;

public class GiantFireballWeapon : Weapon
{
  public ParticleSystem trail;
  public ParticleSystem ball;
  private Vector3 velocity = new Vector3(45, 8, 0);
  private float gravity = 10;

  public override void Activate(GameObject characterGO)
  {
    base.Activate(characterGO);
    ball.Play();
    StartCoroutine(WaitAndPS());
  }

  private IEnumerator WaitAndPS()
  {
    yield return null;
    trail.gameObject.SetActive(true);
    trail.Play();
  }

  protected override void Update()
  {
    if (!simulate)
    {
      return;
    }

    velocity.y -= Time.deltaTime * gravity;

    // Destroys once downward speed exceeds 1.5 times forward speed: with x at 45, that is when y
    // drops below -67.5.
    if ((velocity.y / -1.5) > velocity.x)
    {
      Destroy(gameObject);
    }

    transform.position += Time.deltaTime * velocity;
    Quaternion lookRotation = Quaternion.LookRotation(-velocity, new Vector3(0,0,-1));
    lookRotation.x = 0;
    lookRotation.y = 0;
  }

  override protected void OnCollideCharacter(GameObject characterGO)
  {
    base.OnCollideCharacter(characterGO);

    ShakeCamera(.6f, 2);
  }
}
