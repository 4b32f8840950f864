using UnityEngine;

/// <summary>
/// A pad on the track (an ice patch, a goo puddle) that changes the speed of each racer who runs onto
/// it: boostAmount and accelerationRate for duration seconds, as a speed modifier of modifierType. The
/// racer who laid it (SetOwner) is not touched by it.
/// </summary>
public class StagePads : MonoBehaviour
{
	public ModifierType modifierType = ModifierType.Debuff;
	public float boostAmount = -1f;
	public float accelerationRate = -1f;
	public float duration = 1f;

	private CharacterState owner;

	public void SetOwner(CharacterState iOwner)
	{
		owner = iOwner;
	}

	void OnTriggerEnter(Collider iCollider)
	{
		if (iCollider.tag != "Character")
			return;

		CharacterDirector characterDirector = iCollider.GetComponent<CharacterDirector>();
		if (characterDirector == null)
			return;
		CharacterState characterState = characterDirector.characterState;
		// Each racer's own client applies the pad, and tells the others.
		if (characterState == owner || !characterState.photonView.isMine)
			return;
		if (characterState.characterLife == CharacterLife.Dead || characterState.invincibilityTimer > 0f)
			return;

		characterState.AddSpeedModifierRPC(modifierType, boostAmount, accelerationRate, duration);
	}
}
