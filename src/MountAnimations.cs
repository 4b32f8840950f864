/// <summary>
/// Each value's position times animationLength gives its first movie frame.
/// </summary>
public enum MountAnimations
{
	Run,
	JumpStart,
	JumpDouble,
	JumpCrest,
	JumpFall,
	JumpLand,
	Attack,
	Special1,
	Special2,
	Special3
}
