/// <summary>
/// What a random stage is made from: its theme, the seed every racer shares so each builds the same
/// stage, its length and its level.
/// </summary>
public class StageParameter
{
	public ThemeID theme { get; private set; }
	public int seed { get; private set; }
	public int length { get; private set; }
	public int level { get; private set; }

	public StageParameter(ThemeID iTheme, int iSeed, int iLength, int iLevel)
	{
		theme = iTheme;
		seed = iSeed;
		length = iLength;
		level = iLevel;
	}
}
