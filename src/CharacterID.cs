public enum CharacterID
{
	// 0: no character; an unset panel character is None.
	None,
	Cliff,
	Princess,
	Brute,
	Spenny,
	Asuka,
	Vego,
	Tuck,
	Olive,
	Jaq,
	OldMan,
	Natasha,
	// Bots only
	LordRemus,
	Thief
}
