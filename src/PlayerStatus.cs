public enum PlayerStatus
{
	// The friend status codes TownCharacter reads: 0 offline, 2 online, 6 in a race.
	Offline = 0,
	InMenu = 2,
	InRace = 6
}
