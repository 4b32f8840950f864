using UnityEngine;

/// <summary>
/// Put on a racer that was hit by something that lands later (a burn, a hazard with a delay): after
/// the delay the racer is attacked by it as if hit then, and this component goes. The racer's
/// DestroyOnDeathList holds it, so a racer that dies first is not hit again.
/// </summary>
public class DelayAttackScript : MonoBehaviour
{
	protected Hazard hazard;
	protected Mount mount;
	protected Weapon weapon;

	public void AttackWithHazard(Hazard hazard, float delay)
	{
		this.hazard = hazard;
		Invoke("DelayedAttack", delay);
	}

	public void AttackWithMount(Mount mount, float delay)
	{
		this.mount = mount;
		Invoke("DelayedAttack", delay);
	}

	public void AttackWithWeapon(Weapon weapon, float delay)
	{
		this.weapon = weapon;
		Invoke("DelayedAttack", delay);
	}

	protected void DelayedAttack()
	{
		CharacterState characterState = GetComponent<CharacterState>();

		// An attacker that is gone by now (a weapon that was destroyed) hits nothing.
		if (hazard != null)
		{
			characterState.AttackCharacter(hazard);
		}
		else if (mount != null)
		{
			characterState.AttackCharacter(mount, 1f);
		}
		else if (weapon != null)
		{
			characterState.AttackCharacter(weapon, 1f);
		}

		Destroy(this);
	}
}
