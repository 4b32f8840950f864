public enum MonsterID
{
	// 0: no monster (FindKeyByValue's default and UpgradingItem 0 both mean None).
	None,
	// Bots pick 1 to level / 3 (at most 15), so 1 is the floor. Prefabs are
	// "Prefabs/Mounts/Mount" + ID + evolution.
	BigFoot,
	Camel,
	YellowBird,
	Gorilla,
	Unicorn,
	Griffin,
	Triceratops,
	Tiger,
	FireDragon,
	BlueDragon,
	// Lord Remus's mount
	Sabertooth,
	// Other names for None, used by MonsterShopButton and MonsterShopBuilding.
	none = None,
	NONE = None
}
