public enum CharacterAnimations
{
	None,
	// Town
	Stand,
	Walk,
	// Race start
	ReadyInit,
	ReadyToRun,
	// On foot
	Run,
	JumpStart,
	JumpDouble,
	JumpCrest,
	JumpFall,
	JumpLand,
	// Holding a weapon
	WeaponRun,
	WeaponJumpStart,
	WeaponJumpDouble,
	WeaponJumpCrest,
	WeaponJumpFall,
	WeaponJumpLand,
	CastThrow,
	// On a mount
	Mounted,
	MountedWeapon,
	MountedCastThrow,
	// Reactions
	LaunchForward,
	LaunchBack,
	TripFallDown,
	TripGetUp,
	Electrocuted,
	// Podium
	FirstPlaceLoopStart,
	SecondPlaceLoopStart,
	ThirdPlaceLoopStart,
	FourthPlaceLoopStart
}
