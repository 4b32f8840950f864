/// <summary>
/// A character's life state; Alive is 0, so it is the default.
/// </summary>
public enum CharacterLife
{
	Alive,
	Dead,
	Mounted
}
