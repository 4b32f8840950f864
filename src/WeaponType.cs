public enum WeaponType
{
	// 0 to 4 are the five slots (arrays of 5, bot loop 0 to 4, WeaponModel's weights);
	// the order follows the unlock offsets in CharacterRaceInfo (0, 3, 6, 9, 12).
	WeakProjectile,
	StrongProjectile,
	MeleeBoost,
	Trap,
	Special,
	// Last: RaceController loops up to and including Back.
	Back
}
