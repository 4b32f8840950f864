/// <summary>
/// Stage themes; a random stage loads the prefab "Stages/Random" plus the theme name.
/// </summary>
public enum ThemeID
{
	Meadow,
	PirateBay,
	Desert,
	DarkWorld
}
