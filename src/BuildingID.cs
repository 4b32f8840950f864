public enum BuildingID
{
	WeaponShop,
	MonsterShop,
	RingShop,
	Academy,
	GoldVault
}
