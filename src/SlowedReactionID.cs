public enum SlowedReactionID
{
	// 0: no slowed reaction; CharacterState skips Default.
	Default,
	Trip,
	Electrocuted
}
