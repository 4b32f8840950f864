public enum EnumUpgradeFailureReason
{
	// Bits of Upgradables.CheckCanUpgrade (4 max level, 8 player level too low).
	MaxedOut = 4,
	NotEnoughPlayerXP = 8
}
