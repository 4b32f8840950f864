public enum eErrorCodes
{
	// The bits of UpgradableBuildings.CheckCanUpgrade; 12 is MaxLevel | LevelLocked.
	NoError = 0,
	Busy = 1,
	MaxLevel = 4,
	LevelLocked = 8,
	NotEnoughCurrency = 16,
	NotSynced = 32
}
