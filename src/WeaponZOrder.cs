public enum WeaponZOrder
{
	// Each value indexes GHConst.WEAPON_ZEDS.
	BehindStage,
	Stage,
	InfrontAll
}
