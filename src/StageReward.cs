/// <summary>
/// The rewards of a campaign stage: its prizes and the stage points each finishing place earns, out of
/// the points needed to advance past it.
/// </summary>
public class StageReward
{
	public int stageID;
	public int prizeGold;
	public int prizeBeans;
	public int gemCount;
	public int pointsFirstPlace;
	public int pointsSecondPlace;
	public int pointsThirdPlace;
	public int pointsFourthPlace;
	public int pointsToAdvance;

	public StageReward(int iStageID, int iPrizeGold, int iPrizeBeans, int iGemCount, int iPointsFirstPlace,
		int iPointsSecondPlace, int iPointsThirdPlace, int iPointsFourthPlace, int iPointsToAdvance)
	{
		stageID = iStageID;
		prizeGold = iPrizeGold;
		prizeBeans = iPrizeBeans;
		gemCount = iGemCount;
		pointsFirstPlace = iPointsFirstPlace;
		pointsSecondPlace = iPointsSecondPlace;
		pointsThirdPlace = iPointsThirdPlace;
		pointsFourthPlace = iPointsFourthPlace;
		pointsToAdvance = iPointsToAdvance;
	}
}
