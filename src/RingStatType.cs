public enum RingStatType
{
	// Loops run 0 to GHConst.RING_STATS_COUNT - 1, so that count is 10.
	// The five damage stats come first, in WeaponType's order: CharacterDirector keeps them in an
	// array of 5 by this number and CharacterState reads it back by WeaponType.
	WeakProjectileDamage,
	StrongProjectileDamage,
	MeleeBoostDamage,
	TrapDamage,
	SpecialDamage,
	TopSpeed,
	Acceleration,
	Defence,
	StarCollection,
	MonsterDamage
}
