public enum ModifierType
{
	// Used as array indexes: the values run from 0 with no gaps.
	Buff,
	Debuff,
	Mount,
	UberBoost
}
