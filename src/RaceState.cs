/// <summary>
/// Phases of a race, declared from waiting for one to after it ends.
/// </summary>
public enum RaceState
{
	WaitingForRace,
	LoadingLevel,
	LoadingCharacters,
	WaitingForCountdown,
	CountingDown,
	Racing,
	PostRace
}
