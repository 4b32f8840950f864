/*
 * Drives one numbered stage button on the map. It registers itself with Map by levelID, styles its
 * number and background for the current, active, inactive or thief state, and when tapped opens
 * either the thief panel or the level summary. A tap counts only if the camera barely moved
 * between press and release, so dragging the map does not open panels. Thief data set by
 * SetThiefLevel stays in effect until Reset.
 */
using UnityEngine;
using System;

public class LevelButton : MonoBehaviour {
	
	public int levelID;
	public SpriteText displayName;
	public tk2dSprite stageNumberBG;
    public Transform[] NextLevelTransforms;
	
	private Camera sceneCamera;
	private Vector3 buttonDownPos;
	private GameObject thiefMarkerGO;
	private static GameObject thiefMarkerPrefab;
	private static float MIN_GAP = 0.4f;
	
	public bool isThiefStage { get; private set; }
	public string thiefID { get; private set; }
	public DateTime thiefTime { get; private set; }
	public int rewardGold { get; private set; }
	public int rewardBeans { get; private set; }
	
	private string STAGE_CURRENT = "mapStageNumberCurrentBG";
	private string STAGE_ACTIVE = "mapStageNumberActiveBG";
	private string STAGE_INACTIVE = "mapStageNumberInActiveBG";
	private string STAGE_THIEF = "mapStageNumberThiefBG";
	
	
	private Color NUMBER_GREY = new Color(0.7f, 0.7f, 0.7f, 1f);
	private Color NUMBER_RED = new Color(0.65f, 0.13f, 0.03f, 1f);
	
	void Awake ()
	{
		// Awake runs before Start, so levelID must already be set when the button registers.
		Map.instance.mapButtons.Add(levelID, this);
	}
	
	void Start()
	{
		sceneCamera = Camera.main;
		
		// Three-digit IDs get a smaller character size.
		if (levelID > 99){
			displayName.SetCharacterSize (0.4f);
		}
		
		displayName.Text = "" + levelID;
	}
	
	void ButtonDownHandler (tk2dButton sender)
	{
		SoundController.instance.PlaySound (SoundEnum.TapButton1);
		buttonDownPos = sceneCamera.transform.position;
		
		Map.instance.HandleButtonDown ();
	}
	
	void ButtonUpHandler (tk2dButton sender)
	{
		SoundController.instance.PlaySound (SoundEnum.TapButton1);
        Map.instance.HandleButtonUp();
	}
	
	void ButtonPressedHandler (tk2dButton sender)
	{
		SoundController.instance.PlaySound (SoundEnum.TapButton1);
	
		// Compares the camera position at release with the one saved on press; a move over MIN_GAP
		// on x or y, such as 0.5 units, counts as a drag and the tap is dropped.
		Vector3 dist = sceneCamera.transform.position - buttonDownPos;

		if (Mathf.Abs (dist.x) > MIN_GAP || Mathf.Abs (dist.y) > MIN_GAP) {
			return;
		}

		ShowPanel (); 
	}
	
	public void ShowPanel(){
		if (isThiefStage){
			ShowThiefPanel (levelID, thiefID, rewardGold, rewardBeans);
		}else{
			Map.instance.OpenLevelSummary (levelID);
		}
	}
	
	public void ShowThiefPanel(int iStageID, string iThiefID, int iGoldAmount, int iBeanAmount){
        PanelModel.instance.CreateThiefPanel(iStageID, iThiefID, iGoldAmount, iBeanAmount);
	}
	
	public void SetButtonActiveWithPlayerStanding(){
		displayName.SetColor(Color.black);
		GHTool.ChangeSprite (stageNumberBG, STAGE_ACTIVE);
		
		// The label and background end up hidden after being given the active style.
		displayName.gameObject.SetActive(false);
		stageNumberBG.gameObject.SetActive(false);
	}
	
	public void SetButtonActive (bool isActive){
		if (isActive){
			// Change background to active color
			displayName.SetColor (Color.black);
			GHTool.ChangeSprite (stageNumberBG, STAGE_ACTIVE);
		}else{
			displayName.SetColor (Color.white);
			GHTool.ChangeSprite (stageNumberBG, STAGE_INACTIVE);
		}
	}
	
	public void SetButtonCurrentStage(){
		displayName.SetColor (Color.black);
		GHTool.ChangeSprite (stageNumberBG, STAGE_CURRENT);
	}
	
	public void SetThiefLevel(string thiefID, DateTime dateTime, int gold, int beans){
		this.thiefID = thiefID;
		thiefTime = dateTime;
		isThiefStage = true;
		rewardGold = gold;
		rewardBeans = beans;
		
		displayName.SetColor (NUMBER_RED);
		GHTool.ChangeSprite (stageNumberBG, STAGE_THIEF);
	
		// The marker is built only once per button; a repeat call just updates the stored reward
		// data and the styling.
		if (thiefMarkerGO == null){
			
			Vector3 pos = this.transform.position + Vector3.up * 2.15f;
			pos.z = -9.299f; // Just below mapButtonPanel
			
			// The prefab is loaded on first use and cached in a static field shared by all
			// buttons.
			if (thiefMarkerPrefab == null)
				thiefMarkerPrefab = Resources.Load ("Prefabs/ThiefMarkerPrefab") as GameObject;
			
			thiefMarkerGO = Instantiate (thiefMarkerPrefab, pos, Quaternion.identity) as GameObject;
			ThiefMarker thiefMarkerScript = thiefMarkerGO.GetComponent <ThiefMarker>();
			thiefMarkerScript.Initialize (levelID);
			
			thiefMarkerGO.transform.parent = this.transform;
		}
	}
	
	public void Reset(){
		// Clearing the flag is enough for ShowPanel to fall back to the level summary; the stored
		// thief ID and rewards are left as they were.
		isThiefStage = false;
		displayName.SetColor (Color.white);
		
		if (thiefMarkerGO != null){
			Destroy (thiefMarkerGO);
		}
		
		GHTool.ChangeSprite (stageNumberBG, STAGE_INACTIVE);
	}
}
