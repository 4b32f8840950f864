/// <summary>
/// Names each sound effect played through SoundController.PlaySound, grouped by where it plays:
/// menus and town, race, character, mount, weapons and hazards. Values count from zero in listed
/// order.
/// </summary>
public enum SoundEnum
{
	// Menus and town
	TapButton1,
	PurchaseSuccessful,
	BuildingUpgrade,
	Jingle,
	GoldBar1,
	GoldBar2,
	WoodBar1,
	WoodBar2,
	GoldWoodFlyingToBars2,
	// Race
	GoRaceSound,
	CountdownBeep,
	StartRace,
	CrossFinishNormal,
	ItemBoxCollect,
	ItemBoxRandom,
	Hit2,
	// Character
	CharacterJump,
	CharacterDoubleJump,
	CharacterHit1,
	CharacterHit2,
	CharacterHit3,
	SpeedBoost,
	// Mount
	MountJump,
	MountDoubleJump,
	MonsterDisappear,
	// Weapons
	SlowPadOil1,
	SlowPadOil2,
	SmokeScreenLoop,
	ZeppelinHover,
	// Hazards
	FlamethrowerHit,
	Electrocution1,
	Electrocution2
}
