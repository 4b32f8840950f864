/// <summary>
/// The screen the game shows; leaving either race state for Town or Map ends the race and plays the
/// town music.
/// </summary>
public enum GameState
{
	Town,
	Map,
	SinglePlayerRace,
	MultiPlayerRace
}
