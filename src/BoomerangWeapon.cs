/*
 * Moves a boomerang along a scripted path each frame: outward to the right for goTime seconds
 * along a sine arc, then back along the same horizontal track with the arc mirrored below, then
 * into a falling destroy animation. The timer rises on the way out and falls on the way back, so
 * both legs share one position formula. Activate records the start point and the total outward
 * distance that Update scales by the timer.
 */
using UnityEngine;
using System.Collections;

public class BoomerangWeapon : Weapon
{
  public float goTime = 2.0f;
  public float goSpeed = 65f;
  public float upwardsness = 1.5f;
  public float gravity = -9f;
  public float turnAroundThreshold = .6f;

  public GameObject hitCharacterPS;

  public float turnAroundDegradeDistance = 15f;
  public float downSpeed;

  protected bool goingForward = true;
  protected float goTimer;
  protected float goDistance;
  protected Vector3 posAtStart;
  private bool destroying;

  public override void Activate(GameObject characterGO)
  {

    base.Activate(characterGO);
    // With the defaults, 65 times 2 gives 130 units of outward travel.
    goDistance = goSpeed*goTime;
    posAtStart = transform.position;
  }

  protected override void Update()
  {
    if (!simulate || destroying)
    {
      return;
    }

    if (goingForward)
    {

      goTimer += Time.deltaTime;
      float percentComplete = goTimer/goTime;
      float distFromEnd = goTime-turnAroundThreshold;
      float degrader = 0;
      // In the last turnAroundThreshold seconds a squared ramp from 0 to 1 pulls the path left by
      // up to turnAroundDegradeDistance; with defaults, at goTimer 1.7 the ramp is (1.7-1.4)/0.6 =
      // 0.5, squared 0.25, giving 3.75 units.
      if (goTimer > distFromEnd)
      {
        degrader = (goTimer-distFromEnd)/turnAroundThreshold;
        degrader *= degrader;
      }

      transform.position = posAtStart+degrader*turnAroundDegradeDistance*Vector3.left+goDistance*percentComplete*Vector3.right+Mathf.Sin(goTimer/goTime*Mathf.PI)*upwardsness*Vector3.up;

      if (goTimer >= goTime)
      {
        goingForward = false;
        // Clamping to goTime makes the return leg start exactly at the turn point.
        goTimer = goTime;
      }
    }
    else
    {
      goTimer -= Time.deltaTime;
      float percentComplete = goTimer/goTime;
      float distFromEnd = goTime-turnAroundThreshold;
      float degrader = 0;
      if (goTimer > distFromEnd)
      {
        degrader = (goTimer-distFromEnd)/turnAroundThreshold;
        degrader *= degrader;
      }

      transform.position = posAtStart+degrader*turnAroundDegradeDistance*Vector3.left+goDistance*percentComplete*Vector3.right+Mathf.Sin(goTimer/goTime*Mathf.PI)*-upwardsness*Vector3.up;

      if (goTimer <= 0)
      {
        // Update stops moving the boomerang once the fall animation has started.
        destroying = true;
        StartCoroutine(DoDestroyAnimation());
      }
    }
  }

  override protected void AttackCharacter(GameObject characterGO)
  {
    if (hitCharacterPS != null)
    {
      Instantiate(hitCharacterPS, transform.position+.5f*(characterGO.transform.position - transform.position), Quaternion.identity);
    }

    base.AttackCharacter(characterGO);
  }

  protected IEnumerator DoDestroyAnimation()
  {

	  float lowerBound = transform.position.y-25f;
	  // The fall drifts left at a tenth of goSpeed while downSpeed gains gravity each frame, and
	  // ends 25 units below where it began.
	  transform.position += Time.deltaTime*(goSpeed/10f)*Vector3.left+Time.deltaTime*downSpeed*Vector3.up;
	  while (transform.position.y>lowerBound)
	  {
	    yield return null;
	    downSpeed += Time.deltaTime*gravity;
	    transform.position += Time.deltaTime*(goSpeed/10f)*Vector3.left+Time.deltaTime*downSpeed*Vector3.up;
	  }

	  Destroy(gameObject);
	}
}
