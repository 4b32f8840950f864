/*
 * Acts as the single town controller that other scripts reach through the static instance set in
 * Awake. Start wires the daily dungeon, map and close-building buttons, giving the HUD ones the
 * HUD camera for input. ReloadTown refreshes the building models' timers before each building
 * reloads from them, and GoToPosition forwards camera moves to the TouchManager on the same
 * object.
 */
using UnityEngine;

public class TownManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so code running before any TownManager wakes sees null; TownBuilding checks
    /// for that.
    /// </summary>
    public static TownManager instance = null;
	
	public tk2dButton dailyDungeonButton;
	public tk2dButton mapButton;
	public tk2dButton closeBuildingButton;
	public AcademyBuilding academyBuilding;
	public MonsterShopBuilding monsterShopBuilding;
	public RingShopBuilding ringShopBuilding;
	public GoldVaultBuilding goldVaultBuilding;
	
	private TouchManager townTouchManager;

	#region Unity Methods

	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		if(HUD.instance != null && HUD.instance.hudCamera != null) {
			if(dailyDungeonButton != null) {
				dailyDungeonButton.ButtonPressedEvent += HandleDailyDungeonButton;
				dailyDungeonButton.viewCamera = HUD.instance.hudCamera;
			}
			
			// Taken from the map HUD, replacing whatever was assigned to this field in the
			// inspector.
			mapButton = MapHudRef.instance.mapButton;
			if(mapButton != null) {
				mapButton.ButtonPressedEvent += HandleMapButton;
				mapButton.viewCamera = HUD.instance.hudCamera;
			}
		}
		
		if(closeBuildingButton != null)
			closeBuildingButton.ButtonPressedEvent += HandleCloseBuildingButton;

		townTouchManager = gameObject.GetComponent<TouchManager>();
	}
	#endregion
	
	#region Public Methods
	public void LoadTown()
	{
		ReloadTown();	
	}
	
	public void ReloadTown()
	{
		ResetTimers();	//all schools must be updated, before being reloaded
		
		// Each building reloads only after the model timers above are refreshed, so it reads
		// current times.
		academyBuilding.OnTownLoad();
		monsterShopBuilding.OnTownLoad();
		ringShopBuilding.OnTownLoad();
		ringShopBuilding.OnTownLoad();
		goldVaultBuilding.OnTownLoad();

		//after all the building timers have been updated...
		if(GameController.currentGameState == GameState.Town)
			townTouchManager.SetUpTouchCameraTown();
	}
	
	/// <summary>
	/// Uses the current information that we have about building timers and updates the time left on them
	/// </summary>
	private void ResetTimers()
	{
		AcademyModel.instance.RefreshTownTimer();
		GoldVaultModel.instance.RefreshTownTimer();
		WeaponShopModel.instance.RefreshTownTimer();
		MonsterShopModel.instance.RefreshTownTimer();
		RingShopModel.instance.RefreshTownTimer();
	}
	
	public void EnableCollider()
	{
		if(gameObject.collider != null)
			gameObject.collider.enabled = true;
	}
	
	public void DisableCollider()
	{
		if(gameObject.collider != null)
			gameObject.collider.enabled = false;
	}
	
	public void GoToPosition(Vector3 newPosition, float time)
	{
		// Looked up lazily because a building can ask for a camera move before Start has found the
		// TouchManager; with none present the call does nothing.
		if(townTouchManager == null)
			GetTouchManager();
		
		if(townTouchManager != null)
			townTouchManager.GoToPosition(newPosition, time);
	}
	
	public void GetTouchManager()
	{
		townTouchManager = gameObject.GetComponent<TouchManager>();
	}
	#endregion
	
	#region Button Handlers
	public void HandleDailyDungeonButton(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Debug.Log("Daily Dungeon button pressed");
	}
	
	public void HandleMapButton(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1, SoundController.instance.gameObject);
		// Shrink buttons
		if(TownBuilding.activeBuilding != null) {
			// Hidden at once rather than animated because the view is switching away, and the
			// static active building is cleared so none stays marked open.
			TownBuilding.activeBuilding.ShrinkButtonsImmediate(TownBuilding.activeBuilding.buttons);
			TownBuilding.activeBuilding = null;
		}
		
		// Switch To Map View
		if(GameController.currentGameState == GameState.Town)
			GameController.instance.SwitchTo(GameState.Map);
		else if(GameModel.isTestMode)
			PanelModel.instance.CreateAlertPanel("Tell DANA", "Map button being pressed in this state:"+GameController.currentGameState);
	}
	
	public void HandleCloseBuildingButton(tk2dButton sender)
	{	
		if(TownBuilding.activeBuilding != null) {
			// The shrink coroutine runs on this manager; the tap sound plays only when a building
			// was actually open.
			StartCoroutine(TownBuilding.activeBuilding.ShrinkButtons(TownBuilding.activeBuilding.buttons));
			TownBuilding.activeBuilding = null;
			SoundController.instance.PlaySound(SoundEnum.TapButton1);
		}
	}
	#endregion
}
