/// <summary>
/// Kinds of race; a multiplayer room stores its kind as this number, so reordering changes which
/// rooms match.
/// </summary>
public enum RaceType
{
	Campaign,
	CampaignBoss,
	/// <summary>
	/// Runs offline, as do Thief and Dungeon races.
	/// </summary>
	StageSinglePlayer,
	Dungeon,
	Thief,
	League,
	Friend
}
