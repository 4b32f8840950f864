public enum BuildingID
{
	WeaponShop,
	MonsterShop,
	RingShop,
	Academy,
	GoldVault,
	// The two buildings that are not upgraded, named for their titles (BUILDING_TITLE_ + id).
	PlayerCustomization,
	Achievement
}
