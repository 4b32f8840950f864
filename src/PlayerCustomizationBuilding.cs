/*
 * Manages a town building whose graphic stage follows the player's level and whose buttons open
 * the player customization, stats or emoticon customization panels. Awake publishes the object
 * through the static instance. Start subscribes to level updates, and OnDestroy removes that
 * subscription.
 */
using UnityEngine;

public class PlayerCustomizationBuilding : TownBuilding
{
	public TownPanel statPanel = null;
	public RingShopPanel playerRingsPanel = null;
	public tk2dButton emoticonButton = null;
	public static PlayerCustomizationBuilding instance = null;

	protected override int CurrentBuildingGraphicNo {
		get {
			// Thresholds are checked from highest down, so the first match wins: level 30 fails
			// the 40 check, passes 28 and gives stage 4, and any level below 5 gives stage 1.
			if(PlayerModel.instance.playerLevel >= 40){
				return 5;
			}else if(PlayerModel.instance.playerLevel >= 28){
				return 4;
			}else if(PlayerModel.instance.playerLevel >= 15){
				return 3;
			}else if(PlayerModel.instance.playerLevel >= 5){
				return 2;
			}else{
				return 1;
			}
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		instance = this;
	}

	protected override void Start()
	{
		base.Start();
		// This subscription is paired with the removal in OnDestroy.
		PlayerModel.instance.levelUpdateDelegate += LevelUpdateDelegate;
		if(emoticonButton != null)
		{
			emoticonButton.ButtonPressedEvent += EmoticonButtonHandler;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		PlayerModel.instance.levelUpdateDelegate -= LevelUpdateDelegate;
	}

	#region Overriden Methods
	protected override void OpenBuildingPanel()
	{
		// Opens nothing if no panel instance exists.
		if(PlayerCustomizationPanel.instance != null)
		{
			PlayerCustomizationPanel.instance.Show();
			PlayerCustomizationPanel.instance.LoadPanel();
		}
	}

	protected override void InfoButtonHandler (tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		if(PlayerStatsPanel.instance != null)
		{
			PlayerStatsPanel.instance.Show();
			PlayerStatsPanel.instance.LoadPanel();
		}
		Debug.Log("StatButtonPressed: " + buildingID);
		if(buttons != null)
		{
			// Shrinks this building's buttons and clears the shared active building after the
			// panel opens.
			StartCoroutine(ShrinkButtons(buttons));
			TownBuilding.activeBuilding = null;
		}
	}
	#endregion

	#region Building Stage
	protected void LevelUpdateDelegate(bool isUpdating)
	{
		// Passes the level update flag straight through to refresh the building image.
		SetBuildingImage(isUpdating);
	}

	protected virtual void EmoticonButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreateEmoticonCustomizationPanel ();
		if(buttons != null)
		{
			StartCoroutine(ShrinkButtons(buttons));
			TownBuilding.activeBuilding = null;
		}
	}

	#endregion
}
