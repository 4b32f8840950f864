public enum RingStatType
{
	// Loops run 0 to GHConst.RING_STATS_COUNT - 1, so that count is 10.
	TopSpeed,
	Acceleration,
	Defence,
	StarCollection,
	WeakProjectileDamage,
	StrongProjectileDamage,
	MeleeBoostDamage,
	TrapDamage,
	SpecialDamage,
	MonsterDamage
}
