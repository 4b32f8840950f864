public enum LeagueRank
{
	// Consecutive: LeagueModel.GetLeagueBelow subtracts 1, and the rank below Bronze1 is None.
	// Legendary is above Master. Localized as "LEAGUE_NAME_" + the number.
	None,
	Bronze1,
	Master,
	Legendary
}
