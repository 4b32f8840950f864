/// <summary>
/// The battle tutorials, of which BlueBattlePointsTut is the only one.
/// </summary>
public enum BattleTutorial
{
	BlueBattlePointsTut
}
