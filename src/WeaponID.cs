public enum WeaponID
{
	// 0: no weapon (FindKeyByValue's default and UpgradingItem 0 both mean None).
	None,
	// 1: skipped by WeaponModel.ExportAllWeaponInfo; the test key loop uses weapons 2 to 26.
	Null,
	// Weak projectiles
	Spear,
	BombBomb,
	NinjaStar,
	SlowMagic,
	Boomerang,
	// Strong projectiles
	HomingMissile,
	GiantFireball,
	IceMagic,
	SlowGun,
	LightningDrone,
	// Melee boosts
	SpeedBoost,
	Chainsaw,
	TigerMagic,
	FlameThrower,
	PoisonNova,
	// Traps
	LandMine,
	Goo,
	TimeBomb,
	SmokeScreen,
	FakeItemBox,
	// Specials
	TarZeppelin,
	SkullMagic,
	Lightning,
	BallAndChain,
	Polymorph,
	// Another name for None: WeaponShopBuilding tests upgradingWeapon against it, and the
	// model clears upgradingWeapon to None.
	None_Weapon = None
}
