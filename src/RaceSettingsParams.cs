/// <summary>
/// The keys of GameController.RaceSettings.parameters: what a race was started with.
/// </summary>
public enum RaceSettingsParams
{
	// The campaign, boss or thief stage (int).
	stage,
	// The thief being chased in a thief race (string).
	thiefID,
	// The friend whose room a friendly match joins (string); absent for a match with any friend.
	friendName
}
