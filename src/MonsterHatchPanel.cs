using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The panel the monster shop opens while a monster can be hatched: one hatch button per monster
/// of MonsterShopModel.HatchableMonsterList. Tapping one opens its info panel in hatch mode, whose
/// hatch button hatches the monster and closes this panel through ClosePanel.
/// </summary>
public class MonsterHatchPanel : PanelScript {
	
	public static MonsterHatchPanel instance;
	
	public SpriteText title;
	public tk2dButton closeButton;
	
	public Transform[] monsterButtonPositions;
	public GameObject monsterButtonPrefab;
	
	void Awake() {
		instance = this;
	}
	
	void Start() {
		Camera viewCam = Camera.main;
		if(HUD.instance != null && HUD.instance.hudCamera != null) {
			viewCam = HUD.instance.hudCamera;
		}
		
		if(closeButton != null) {
			closeButton.ButtonPressedEvent += CloseButtonHandler;
			closeButton.viewCamera = viewCam;
		}
		
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		
		LoadMonsters(viewCam);
		UpdateLanguage();
	}
	
	void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		PanelModel.allPanels.Remove(this);
		UpdateTouchable();
		if(instance == this) {
			instance = null;
		}
	}
	
	/// <summary>
	/// Fills the positions in order with the hatchable monsters; positions beyond them get an
	/// empty (None) button.
	/// </summary>
	private void LoadMonsters(Camera viewCam) {
		if(monsterButtonPositions == null) {
			return;
		}
		
		List<MonsterID> monsterIDs = MonsterShopModel.instance.HatchableMonsterList;
		for(int i = 0; i < monsterButtonPositions.Length; i++) {
			MonsterID buttonMonsterID = i < monsterIDs.Count ? monsterIDs[i] : MonsterID.None;
			CreateMonsterButton(monsterButtonPositions[i], buttonMonsterID, viewCam);
		}
	}
	
	private void CreateMonsterButton(Transform buttonParent, MonsterID buttonMonsterID, Camera viewCam) {
		GameObject monsterButton = (GameObject)Instantiate(monsterButtonPrefab);
		if(monsterButton == null) {
			return;
		}
		
		monsterButton.transform.position = buttonParent.position;
		monsterButton.transform.parent = buttonParent;
		
		MonsterShopButton monShopButton = monsterButton.GetComponent<MonsterShopButton>();
		if(monShopButton != null) {
			// Empty slots are drawn as the shop draws them; monsters are drawn as hatchable.
			monShopButton.SetMonsterID(buttonMonsterID, buttonMonsterID != MonsterID.None);
		}
		
		tk2dButton button = monsterButton.GetComponent<tk2dButton>();
		if(button != null) {
			button.ButtonPressedEvent += MonsterButtonHandler;
			button.viewCamera = viewCam;
		}
	}
	
	private void MonsterButtonHandler(tk2dButton sender) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		
		MonsterShopButton monShopButton = sender.gameObject.GetComponent<MonsterShopButton>();
		if(monShopButton != null && monShopButton.buttonMonsterID != MonsterID.None) {
			PanelModel.instance.CreateMonsterInfoPanel(monShopButton.buttonMonsterID, true);
		}
	}
	
	private void CloseButtonHandler(tk2dButton sender) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		ClosePanel();
	}
	
	public void ClosePanel() {
		Hide();
		gameObject.SetActive(false);
		Destroy();
	}
	
	private void UpdateLanguage() {
		LocalizationModel lm = LocalizationModel.instance;
		
		if(title != null) {
			lm.SetFont(title, LocalizationModel.GHFont.BayformanceShadow, false);
			title.Text = lm.GetLocalizedString("HATCH");
		}
	}
}
