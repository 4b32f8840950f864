public enum ItemProgress
{
	// Bits of Upgradables.CheckCanUpgrade (4 max level, 8 player level too low, 16 short of
	// currency); 2 is the bit CheckCanUpgrade leaves free.
	NotEnoughGems = 2,
	WeaponMaxed = 4,
	TooLowPlayerLevel = 8,
	NotEnoughGold = 16
}
