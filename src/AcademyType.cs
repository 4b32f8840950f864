public enum AcademyType
{
	// 0: none (UpgradingItem 0 means nothing is upgrading). The loops over
	// GHConst.ACADEMY_TYPE_COUNT start at 0, so that count is 6.
	None,
	TopSpeed,
	Acceleration,
	Defense,
	StarMultiplier,
	EnergyRechargeBonus
}
