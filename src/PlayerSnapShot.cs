/*
 * Holds a player's league points, current stage and rank, set by the constructor and read-only to
 * other classes.
 */
using UnityEngine;

public class PlayerSnapShot
{
	public PlayerSnapShot(int leaguePoints, int currentStage, int iRank)
	{
		this.leaguePoints = leaguePoints;
		this.currentStage = currentStage;
		this.rank = iRank;
	}
	
	public int leaguePoints { get; private set; }
	
	public int currentStage { get; private set; }

	public int rank { get; private set; }
}
