using UnityEngine;

/// <summary>
/// The tutorial steps (TutorialID): the intro sequence of a new adventure (Tutorial0 and
/// Tutorial1, then the choice of a starting character) and the town steps that start when the
/// player first reaches a building. A step shows once; it is complete when its screen is closed,
/// and the player model keeps which steps are complete.
/// </summary>
public class TutorialModel : MonoBehaviour
{
	public static TutorialModel instance;
	
	// League points at which each town building opens to the player.
	private const int ACADEMY_LEAGUE_POINTS = 50;
	private const int GOLD_VAULT_LEAGUE_POINTS = 60;
	private const int MONSTER_SHOP_LEAGUE_POINTS = 70;
	
	private TutorialScreenScript currentTutorialScreen;
	
	void Awake()
	{
		instance = this;
	}
	
	public bool IsTutorialComplete(TutorialID iTutorialID)
	{
		return PlayerModel.instance.completedTutorials.Contains(iTutorialID);
	}
	
	public bool IsTutorialComplete(BattleTutorial iBattleTutorial)
	{
		return PlayerModel.instance.completedBattleTutorials.Contains(iBattleTutorial);
	}
	
	/// <summary>
	/// A new adventure: the two intro steps, then the starting character panel.
	/// </summary>
	public void DoIntroSequence()
	{
		ShowTutorialScreen(TutorialID.Tutorial0).tutorialDoneDelegate = IntroStepDone;
	}
	
	private void IntroStepDone(TutorialScreenScript iTutorialScreen)
	{
		PlayerModel.instance.CompleteTutorial(iTutorialScreen.tutorialID);
		if(iTutorialScreen.tutorialID == TutorialID.Tutorial0)
		{
			ShowTutorialScreen(TutorialID.Tutorial1).tutorialDoneDelegate = IntroStepDone;
		}
		else
		{
			PanelModel.instance.CreatePanel(Resources.Load("Prefabs/StartingCharacterPanel") as GameObject);
		}
	}
	
	/// <summary>
	/// Shows the step if the player has not done it, unless another step is on screen.
	/// </summary>
	public void CheckAndStartTutorial(TutorialID iTutorialID)
	{
		if(IsTutorialComplete(iTutorialID) || currentTutorialScreen != null)
		{
			return;
		}
		ShowTutorialScreen(iTutorialID).tutorialDoneDelegate = TutorialStepDone;
	}
	
	private void TutorialStepDone(TutorialScreenScript iTutorialScreen)
	{
		PlayerModel.instance.CompleteTutorial(iTutorialScreen.tutorialID);
	}
	
	/// <summary>
	/// Shows the town buildings the player's league points have opened.
	/// </summary>
	public void CheckAndoShowBuildings()
	{
		if(TownManager.instance == null)
		{
			return;
		}
		int leaguePoints = PlayerModel.instance.leaguePoints;
		if(leaguePoints >= ACADEMY_LEAGUE_POINTS)
		{
			TownManager.instance.academyBuilding.gameObject.SetActive(true);
		}
		if(leaguePoints >= GOLD_VAULT_LEAGUE_POINTS)
		{
			TownManager.instance.goldVaultBuilding.gameObject.SetActive(true);
		}
		if(leaguePoints >= MONSTER_SHOP_LEAGUE_POINTS)
		{
			TownManager.instance.monsterShopBuilding.gameObject.SetActive(true);
		}
	}
	
	private TutorialScreenScript ShowTutorialScreen(TutorialID iTutorialID)
	{
		GameObject screenGO = Instantiate(Resources.Load("Prefabs/TutorialScreen")) as GameObject;
		if(HUD.instance != null)
		{
			screenGO.transform.parent = HUD.instance.transform;
			screenGO.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		currentTutorialScreen = screenGO.GetComponent<TutorialScreenScript>();
		currentTutorialScreen.InitializeTutorial(iTutorialID);
		return currentTutorialScreen;
	}
}
