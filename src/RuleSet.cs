/// <summary>
/// What stage a race is run on: a set stage (setStage, setStageNumber; a negative number is a
/// dungeon wave) or a random one built from a theme, a seed, a length and a level. Every racer of
/// a room builds the same stage from the same rule set.
/// </summary>
public class RuleSet
{
	public bool setStage;
	public int setStageNumber;

	public ThemeID rndTheme;
	public int rndSeed;
	public int rndLength;
	public int rndLevel;

	public RuleSet(int iSetStageNumber)
	{
		setStage = true;
		setStageNumber = iSetStageNumber;
	}

	public RuleSet(ThemeID iTheme, int iSeed, int iLength, int iLevel)
	{
		setStage = false;
		rndTheme = iTheme;
		rndSeed = iSeed;
		rndLength = iLength;
		rndLevel = iLevel;
	}
}
