using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes the game's panels: each creator instantiates the panel's prefab (Resources
/// "Prefabs/<PanelName>") under the HUD, in front of the panels already open, fills it from its
/// arguments and returns its script. allPanels holds the panels that are open.
/// </summary>
public class PanelModel : MonoBehaviour
{
	/// <summary>
	/// Steps of the account creation flow, as the step panels hand them to CreateAccountCreatePanel:
	/// 1 username, then e-mail, then password, then avatar, which registers the account.
	/// </summary>
	public enum AccountCreatePanelEnum
	{
		Email = 1,		// back from the e-mail step: the username step (also the first step)
		Password = 2,	// after the username step or back from the password step: the e-mail step
		Check = 3,		// after the password step: the avatar step, which checks and sends it all
		Username = 4	// after the e-mail step or back from the avatar step: the password step
	}
	
	public delegate bool PurchaseDelegate();
	
	public static PanelModel instance;
	public static List<PanelScript> allPanels = new List<PanelScript>();
	
	// Each open panel sits this much nearer the camera than the one before it.
	private const float PANEL_Z_STEP = 2f;
	
	void Awake()
	{
		instance = this;
		// Panels of a scene that was unloaded are gone.
		allPanels.Clear();
	}
	
	public GameObject CreatePanel(GameObject iPanelPrefab)
	{
		GameObject panelGO = Instantiate(iPanelPrefab) as GameObject;
		if(HUD.instance != null)
		{
			panelGO.transform.parent = HUD.instance.transform;
			panelGO.transform.localPosition = new Vector3(0f, 0f, -PANEL_Z_STEP * (allPanels.Count + 1));
		}
		PanelScript panelScript = panelGO.GetComponent<PanelScript>();
		if(panelScript != null)
		{
			panelScript.Show();
		}
		return panelGO;
	}
	
	private T CreatePanel<T>(string iPanelName) where T : PanelScript
	{
		return CreatePanel(Resources.Load("Prefabs/" + iPanelName) as GameObject).GetComponent<T>();
	}
	
	#region Alerts
	public AlertPanelScript CreateAlertPanel(string iTitle, string iDescription)
	{
		return CreateAlertPanel(null, null, iTitle, iDescription);
	}
	
	/// <summary>
	/// One button (OK). The title and description are localization keys or texts already made.
	/// </summary>
	public AlertPanelScript CreateAlertPanel(AlertPanelScript.YesButtonDelegate iYesButtonDelegate, AlertPanelScript.CloseButtonDelegate iCloseButtonDelegate, string iTitle, string iDescription)
	{
		AlertPanelScript panel = CreatePanel<AlertPanelScript>("AlertPanel");
		panel.yesButtonDelegate = iYesButtonDelegate;
		panel.closeButtonDelegate = iCloseButtonDelegate;
		panel.noButton.gameObject.SetActive(false);
		panel.SetPanelTexts(iTitle, iDescription, "OK", null);
		return panel;
	}
	
	public AlertPanelScript CreateConfirmationPanel(AlertPanelScript.YesButtonDelegate iYesButtonDelegate, AlertPanelScript.NoButtonDelegate iNoButtonDelegate, AlertPanelScript.CloseButtonDelegate iCloseButtonDelegate, string iTitle, string iDescription)
	{
		AlertPanelScript panel = CreatePanel<AlertPanelScript>("ConfirmationPanel");
		panel.yesButtonDelegate = iYesButtonDelegate;
		panel.noButtonDelegate = iNoButtonDelegate;
		panel.closeButtonDelegate = iCloseButtonDelegate;
		panel.SetPanelTexts(iTitle, iDescription, "YES", "NO");
		return panel;
	}
	
	/// <summary>
	/// The connection to the server is lost; the only way on is the reconnect button, whose
	/// delegate closes the panel.
	/// </summary>
	public AlertPanelScript CreateDisconnectedPanel(AlertPanelScript.YesButtonDelegate iYesButtonDelegate)
	{
		AlertPanelScript panel = CreatePanel<AlertPanelScript>("DisconnectedPanel");
		panel.yesButtonDelegate = iYesButtonDelegate;
		panel.pressButtonDestroyPanel = false;
		panel.MakePanelNotClosable();
		panel.noButton.gameObject.SetActive(false);
		panel.SetPanelTexts("DISCONNECTED", "DISCONNECTED_DESC", "RECONNECT", null);
		return panel;
	}
	#endregion
	
	#region Account
	/// <summary>
	/// Not closable, and neither Confirm nor No closes it: it stays until a login, a new account or
	/// the X that the login panel's own SetClosable brings back.
	/// </summary>
	public UserLoginPanelScript CreateUserLoginPanel()
	{
		UserLoginPanelScript panel = CreatePanel<UserLoginPanelScript>("UserLoginPanel");
		panel.pressButtonDestroyPanel = false;
		panel.MakePanelNotClosable();
		panel.noButton.gameObject.SetActive(false);
		return panel;
	}
	
	public TempAccountPanelScript CreateTempAccountPanel()
	{
		return CreatePanel<TempAccountPanelScript>("TempAccountPanel");
	}
	
	public AccountSettingsPanelScript CreateAccountSettingsPanel()
	{
		return CreatePanel<AccountSettingsPanelScript>("AccountSettingsPanel");
	}
	
	/// <summary>
	/// The username and password panels check their input after the base Yes handler, so Yes must
	/// not close them; they close themselves once the input is taken.
	/// </summary>
	public ChangeUsernamePanelScript CreateChangeUsernamePanel()
	{
		ChangeUsernamePanelScript panel = CreatePanel<ChangeUsernamePanelScript>("ChangeUsernamePanel");
		panel.pressButtonDestroyPanel = false;
		return panel;
	}
	
	public ChangePasswordPanelScript CreateChangePasswordPanel()
	{
		ChangePasswordPanelScript panel = CreatePanel<ChangePasswordPanelScript>("ChangePasswordPanel");
		panel.pressButtonDestroyPanel = false;
		return panel;
	}
	
	public ChangeEmailPanelScript CreateChangeEmailPanel()
	{
		return CreatePanel<ChangeEmailPanelScript>("ChangeEmailPanel");
	}
	
	public ChangeAvatarPanelScript CreateChangeAvatarPanel()
	{
		return CreatePanel<ChangeAvatarPanelScript>("ChangeAvatarPanel");
	}
	
	/// <summary>
	/// Opens a step of the account creation flow (see AccountCreatePanelEnum) in its creation mode.
	/// </summary>
	public AlertPanelScript CreateAccountCreatePanel(int iPanelType)
	{
		switch((AccountCreatePanelEnum)iPanelType)
		{
		case AccountCreatePanelEnum.Email:
			ChangeUsernamePanelScript usernamePanel = CreateChangeUsernamePanel();
			usernamePanel.SetAccountCreationMode();
			return usernamePanel;
		case AccountCreatePanelEnum.Password:
			ChangeEmailPanelScript emailPanel = CreateChangeEmailPanel();
			emailPanel.SetAccountCreationMode();
			return emailPanel;
		case AccountCreatePanelEnum.Check:
			ChangeAvatarPanelScript avatarPanel = CreateChangeAvatarPanel();
			avatarPanel.SetAccountCreationMode();
			return avatarPanel;
		case AccountCreatePanelEnum.Username:
			ChangePasswordPanelScript passwordPanel = CreateChangePasswordPanel();
			passwordPanel.SetAccountCreationMode();
			return passwordPanel;
		}
		Debug.LogError("No account creation step " + iPanelType);
		return null;
	}
	#endregion
	
	#region Town
	public AlertPanelScript CreateBuildingInfoPanel(BuildingID iBuildingID)
	{
		string description = "BUILDING_INFO_" + iBuildingID;
		return CreateAlertPanel(null, null, LocalizationModel.instance.GetItemName(iBuildingID), description);
	}
	
	public BuildingUpgradePanelScript CreateBuildingUpgradePanel(BuildingID iBuildingID)
	{
		BuildingUpgradePanelScript panel = CreatePanel<BuildingUpgradePanelScript>("BuildingUpgradePanel");
		panel.InitalizePanel(iBuildingID);
		return panel;
	}
	
	/// <summary>
	/// Offers to finish iItemName at once for iCost diamonds. On Yes, with the diamonds, the server
	/// endpoint is called with that cost and iSenderID, and iSuccessDelegate gets its answer.
	/// iFinishingUpgrade: the item is upgrading already, so the offer finishes that upgrade.
	/// </summary>
	public AlertPanelScript CreateInstantUpgradePanelScript(ServerController.ServerCallDelegate iServerEndpoint, ServerController.ConnectionSuccessfulDelegate iSuccessDelegate, Currency iCost, string iItemName, bool iFinishingUpgrade, string iAnalyticItemName, object iSenderID)
	{
		string description = LocalizationModel.instance.GetLocalizedString(iFinishingUpgrade ? "INSTANT_FINISH_DESC" : "INSTANT_UPGRADE_DESC");
		description = GHTool.ReplaceStringInString(description, "[XXX]", iItemName);
		description = GHTool.ReplaceStringInString(description, "[YYY]", iCost.Diamonds.ToString());
		
		AlertPanelScript panel = CreateConfirmationPanel(delegate(PanelScript iPanelScript)
		{
			if(PlayerModel.instance.CheckIfEnoughDiamond(iCost.Diamonds, iAnalyticItemName))
			{
				iServerEndpoint(iCost.Diamonds, iSuccessDelegate, DiamondPurchaseFailedHandler, iSenderID);
			}
		}, null, null, "INSTANT_UPGRADE", description);
		panel.SetYesButtonText(iCost.Diamonds.ToString());
		return panel;
	}
	
	/// <summary>
	/// Offers to finish a running job (iDescription names it) for iCost diamonds. The endpoint is
	/// called with the analytics name as its sender id, which the success handler logs.
	/// </summary>
	public AlertPanelScript CreateSpeedUpUpgradePanelScript(ServerController.ServerCallDelegate iServerEndpoint, ServerController.ConnectionSuccessfulDelegate iSuccessDelegate, Currency iCost, string iDescription, string iAnalyticItemName)
	{
		string description = LocalizationModel.instance.GetLocalizedString("SPEED_UP_DESC");
		description = GHTool.ReplaceStringInString(description, "[XXX]", iDescription);
		description = GHTool.ReplaceStringInString(description, "[YYY]", iCost.Diamonds.ToString());
		
		AlertPanelScript panel = CreateConfirmationPanel(delegate(PanelScript iPanelScript)
		{
			if(PlayerModel.instance.CheckIfEnoughDiamond(iCost.Diamonds, iAnalyticItemName))
			{
				iServerEndpoint(iCost.Diamonds, iSuccessDelegate, DiamondPurchaseFailedHandler, iAnalyticItemName);
			}
		}, null, null, "SPEED_UP", description);
		panel.SetYesButtonText(iCost.Diamonds.ToString());
		return panel;
	}
	
	/// <summary>
	/// The player lacks gold or beans for a purchase: offers to make up the difference with iCost
	/// diamonds, and on Yes, with the diamonds, runs the purchase again.
	/// </summary>
	public AlertPanelScript CreateSpendDiamondPanelScript(Currency iCost, PurchaseDelegate iPurchaseDelegate, string iAnalyticItemName)
	{
		string description = LocalizationModel.instance.GetLocalizedString("SPEND_DIAMOND_DESC");
		description = GHTool.ReplaceStringInString(description, "[XXX]", iCost.Diamonds.ToString());
		
		AlertPanelScript panel = CreateConfirmationPanel(delegate(PanelScript iPanelScript)
		{
			// The diamonds buy the gold and beans that are short, then the purchase goes ahead.
			if(PlayerModel.instance.TrySpendDiamond(iCost.Diamonds, iAnalyticItemName))
			{
				ServerController.instance.SpendDiamonds(iCost.Diamonds, null, DiamondPurchaseFailedHandler, null, iCost);
				PlayerModel.instance.AddCurrency(new Currency(iCost.Gold, iCost.Beans, 0, 0), true, false);
				iPurchaseDelegate();
			}
		}, null, null, "NOT_ENOUGH_RESOURCES", description);
		panel.SetYesButtonText(iCost.Diamonds.ToString());
		return panel;
	}
	
	private void DiamondPurchaseFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		CreateAlertPanel("ERROR", "CONNECTION_FAILED");
	}
	
	public EnergyPackEarnedPanelScript CreateEnergyPackEarnedPanel()
	{
		EnergyPackEarnedPanelScript panel = CreatePanel<EnergyPackEarnedPanelScript>("EnergyPackEarnedPanel");
		panel.InitPanel();
		return panel;
	}
	#endregion
	
	#region Weapon shop
	public WeaponInfoPanelScript CreateWeaponInfoPanel(WeaponID iWeaponID)
	{
		WeaponInfoPanelScript panel = CreatePanel<WeaponInfoPanelScript>("WeaponInfoPanel");
		panel.InitalizePanel(iWeaponID);
		return panel;
	}
	
	public WeaponUpgradePanelScript CreateWeaponUpgradePanel(WeaponID iWeaponID)
	{
		WeaponUpgradePanelScript panel = CreatePanel<WeaponUpgradePanelScript>("WeaponUpgradePanel");
		panel.InitalizePanel(iWeaponID);
		return panel;
	}
	#endregion
	
	#region Monster shop
	public MonsterInfoPanelScript CreateMonsterInfoPanel(MonsterID iMonsterID, bool iHatching)
	{
		MonsterInfoPanelScript panel = CreatePanel<MonsterInfoPanelScript>("MonsterInfoPanel");
		panel.InitalizePanel(iMonsterID, iHatching);
		return panel;
	}
	
	public MonsterUpgradePanelScript CreateMonsterUpgradePanel(MonsterID iMonsterID)
	{
		MonsterUpgradePanelScript panel = CreatePanel<MonsterUpgradePanelScript>("MonsterUpgradePanel");
		panel.InitalizePanel(iMonsterID);
		return panel;
	}
	
	public GameObject CreateMonsterHatchPanel()
	{
		return CreatePanel(Resources.Load("Prefabs/MonsterHatchPanel") as GameObject);
	}
	
	public AlertPanelScript CreateMonsterEvolutionPanel(MonsterID iMonsterID, int iFromEvolution, int iToEvolution)
	{
		string description = LocalizationModel.instance.GetLocalizedString("MONSTER_EVOLVED_DESC");
		description = GHTool.ReplaceStringInString(description, "[XXX]", LocalizationModel.instance.GetItemName(iMonsterID));
		description = GHTool.ReplaceStringInString(description, "[YYY]", iFromEvolution.ToString());
		description = GHTool.ReplaceStringInString(description, "[ZZZ]", iToEvolution.ToString());
		return CreateAlertPanel(null, null, "MONSTER_EVOLVED", description);
	}
	
	public AlertPanelScript CreateMonsterUnlockPanel(MonsterID iMonsterID)
	{
		string description = LocalizationModel.instance.GetLocalizedString("MONSTER_UNLOCKED_DESC");
		description = GHTool.ReplaceStringInString(description, "[XXX]", LocalizationModel.instance.GetItemName(iMonsterID));
		return CreateAlertPanel(null, null, "MONSTER_UNLOCKED", description);
	}
	#endregion
	
	#region Academy
	public AcademyInfoPanelScript CreateAcademyInfoPanel(AcademyType iAcademyType)
	{
		AcademyInfoPanelScript panel = CreatePanel<AcademyInfoPanelScript>("AcademyInfoPanel");
		panel.InitalizePanel(iAcademyType);
		return panel;
	}
	
	public AcademyUpgradePanelScript CreateAcademyUpgradePanel(AcademyType iAcademyType)
	{
		AcademyUpgradePanelScript panel = CreatePanel<AcademyUpgradePanelScript>("AcademyUpgradePanel");
		panel.InitalizePanel(iAcademyType);
		return panel;
	}
	#endregion
	
	#region Customization and players
	public GameObject CreateEmoticonCustomizationPanel()
	{
		return CreatePanel(Resources.Load("Prefabs/EmoticonCustomizationPanel") as GameObject);
	}
	
	/// <summary>
	/// The player info panel reads the player's name from parameter1.
	/// </summary>
	public GameObject CreatePlayerInfoPanel(string iPlayerName)
	{
		GameObject panelGO = CreatePanel(Resources.Load("Prefabs/PlayerInfoPanel") as GameObject);
		PanelScript panelScript = panelGO.GetComponent<PanelScript>();
		if(panelScript != null)
		{
			panelScript.parameter1 = iPlayerName;
		}
		return panelGO;
	}
	#endregion
	
	#region Thieves
	public ThiefPanelScript CreateThiefPanel(int iStageID, string iThiefID, int iGoldAmount, int iBeanAmount)
	{
		ThiefPanelScript panel = CreatePanel<ThiefPanelScript>("ThiefPanel");
		panel.InitalizePanel(iStageID, iThiefID, iGoldAmount, iBeanAmount);
		return panel;
	}
	
	/// <summary>
	/// Its Yes (retry) and No (quit) close it themselves once the race is reset or left.
	/// </summary>
	public ThiefEndRacePanelScript CreateThiefEndRacePanel(bool iWon)
	{
		ThiefEndRacePanelScript panel = CreatePanel<ThiefEndRacePanelScript>("ThiefEndRacePanel");
		panel.pressButtonDestroyPanel = false;
		panel.MakePanelNotClosable();
		panel.InitializePanel(iWon);
		return panel;
	}
	#endregion
}
