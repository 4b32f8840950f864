/*
 * Ragdoll subtype adding nothing; it inherits all behaviour from CharacterRagdoll.
 */
using UnityEngine;

public class CharacterMinionRagdoll : CharacterRagdoll
{
	#region Public Methods and Operators
	#endregion
}
