using UnityEngine;

/// <summary>
/// The campaign's story: which stages are the boss stages, where the thieves and then Lord Remus
/// race the player (their racers are made by CharacterRaceInfo.CreateCampaignBotCharacterRaceInfo).
/// </summary>
public class NarratorModel : MonoBehaviour
{
	public static NarratorModel instance;

	// The thieves' stage, then Lord Remus's.
	public const int Boss1Stage = 50;
	public const int Boss2Stage = 100;

	void Awake()
	{
		instance = this;
	}

	public bool CheckIfStageIsBossStage(int iStageID)
	{
		return iStageID == Boss1Stage || iStageID == Boss2Stage;
	}
}
