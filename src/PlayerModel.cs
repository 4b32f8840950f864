using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON2;

/// <summary>
/// The player: the account, the options, the purse, level and XP, and the league standing. It
/// lives across scenes. The server's "player" sync fills it (SyncPlayerModel); the save keeps it
/// between runs as a JSON save string (GetPlayerSaveString, LoadPlayerSave).
/// </summary>
public class PlayerModel : MonoBehaviour
{
	public static PlayerModel instance;

	// Below these league points the player is in the campaign, where each stage is 10 points.
	private const int LEAGUE_START_POINTS = 1500;
	private const int POINTS_PER_STAGE = 10;

	public delegate void PlayerCurrencyUpdateDelegate(bool iCurrencyUpdateWait);
	/// <summary>
	/// Told whenever the purse or the XP changes; iCurrencyUpdateWait asks the bars to animate to
	/// the new amounts rather than jump.
	/// </summary>
	public PlayerCurrencyUpdateDelegate playerCurrencyUpdateDelegate;

	public delegate void LevelUpdateDelegate(bool iIsUpdating);
	/// <summary>
	/// Told when the player levels up (the XP bar calls it when it plays the level-up).
	/// </summary>
	public LevelUpdateDelegate levelUpdateDelegate;

	public delegate void PlayerModelSyncedDelegate();
	/// <summary>
	/// Told after each sync of the player from the server.
	/// </summary>
	public static PlayerModelSyncedDelegate playerModelSyncedDelegate;

	// Account
	public string loginName { get; private set; }
	public string displayName { get; private set; }
	// Null until an account is known; empty after a log-out, which asks for a login.
	public string authToken { get; private set; }
	public string email { get; private set; }
	// 0 shows the Facebook picture, above 0 the avatar of that number.
	public int avatarID { get; private set; }
	public string countryCode { get; private set; }
	public bool showFlag { get; private set; }
	public bool isTempAccount { get; private set; }
	public int usernameChangeCount { get; private set; }
	// Set when the player must register before going on; the loading model then opens the panel.
	public bool forceAccountCreation;
	public bool playerSynced { get; private set; }

	// Options
	public int optionsSoundVolume { get; private set; }
	public int optionsMusicVolume { get; private set; }
	public int optionsPushNotifications { get; private set; }

	// Purse, level and league
	public Currency playerCurrency { get; private set; }
	public int playerLevel { get; private set; }
	public int currentXP { get; private set; }
	public int leaguePoints { get; private set; }
	public LeagueRank leagueRank { get; private set; }
	public int rank { get; private set; }
	public bool isPlayerIgnored { get; private set; }

	// Weapons unlocked and not yet seen in the weapon shop.
	public List<WeaponID> newWeapons = new List<WeaponID>();
	public List<TutorialID> completedTutorials { get; private set; }
	public List<BattleTutorial> completedBattleTutorials = new List<BattleTutorial>();

	public bool doneEvtaZoAdsFacebook { get; private set; }
	public bool doneEvtaZoAdsTwitter { get; private set; }

	// The sale started at iapSaleStartTime runs for ServerVarsModel.iapSalesTotalHours.
	private DateTime iapSaleStartTime = DateTime.MinValue;
	public DateTime lastIAPSalePopUpTime = DateTime.MinValue;

	private bool needToSaveAfterSync;
	private bool needToCheckAdsRewardOnSync;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);

		avatarID = 1;
		optionsSoundVolume = SoundController.AUDIO_VOLUME.Length - 1;
		optionsMusicVolume = SoundController.AUDIO_VOLUME.Length - 1;
		optionsPushNotifications = 1;
		playerCurrency = new Currency();
		playerLevel = 1;
		completedTutorials = new List<TutorialID>();
		LocalizationModel.languageChangedDelegate += LanguageChangedHandler;
	}

	void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= LanguageChangedHandler;
	}

	public static string GetAdvertisingID()
	{
		return GHPlugin.GetAdvertisingID();
	}

	#region Account

	public void SetLoginName(string iLoginName)
	{
		loginName = iLoginName;
	}

	public void SetDisplayName(string iDisplayName)
	{
		displayName = iDisplayName;
	}

	public void SetAuthToken(string iAuthToken)
	{
		authToken = iAuthToken;
	}

	public void SetEmail(string iEmail)
	{
		email = iEmail;
	}

	public void SetAvatarID(int iAvatarID)
	{
		avatarID = iAvatarID;
	}

	public void SetShowFlag(bool iShowFlag)
	{
		showFlag = iShowFlag;
	}

	/// <summary>
	/// The game is saved at the end of the next sync, once the server's account is in.
	/// </summary>
	public void SaveGameAfterSynced()
	{
		needToSaveAfterSync = true;
	}

	#endregion

	#region Options

	// The language is the one the game shows; a new choice is saved like the other options.
	public Language optionsLanguage
	{
		get { return LocalizationModel.instance.currentLanguage; }
	}

	private void LanguageChangedHandler()
	{
		SaveGameIfSynced();
	}

	public void SetOptionsSound(int iVolume)
	{
		optionsSoundVolume = iVolume;
		SaveGameIfSynced();
	}

	// The town music playing now takes the new volume too.
	public void SetOptionsMusic(int iVolume)
	{
		optionsMusicVolume = iVolume;
		if (GameController.instance != null && GameController.instance.townMusic != null)
		{
			GameController.instance.townMusic.volume = SoundController.AUDIO_VOLUME[iVolume];
		}
		SaveGameIfSynced();
	}

	// 0 off, 1 on.
	public void SetPushNotifications(int iEnabled)
	{
		optionsPushNotifications = iEnabled;
		SaveGameIfSynced();
	}

	public void CompleteTutorial(TutorialID iTutorialID)
	{
		if (!completedTutorials.Contains(iTutorialID))
		{
			completedTutorials.Add(iTutorialID);
			SaveGameIfSynced();
		}
	}

	// Until the account is synced there is nothing to save: a save without it would start the
	// next run without an account. What changed is saved with the first sync.
	private void SaveGameIfSynced()
	{
		if (playerSynced)
		{
			SaveModel.instance.SaveGame();
		}
		else
		{
			needToSaveAfterSync = true;
		}
	}

	#endregion

	#region Purse and XP

	public void ChargeCurrency(Currency iCost)
	{
		playerCurrency = playerCurrency - iCost;
		if (playerCurrencyUpdateDelegate != null)
		{
			playerCurrencyUpdateDelegate(false);
		}
	}

	/// <summary>
	/// Adds iCurrency (which may be negative) to the purse; when iNotify, the bars are told, and
	/// animate when iCurrencyUpdateWait.
	/// </summary>
	public void AddCurrency(Currency iCurrency, bool iNotify, bool iCurrencyUpdateWait)
	{
		playerCurrency = playerCurrency + iCurrency;
		if (iNotify && playerCurrencyUpdateDelegate != null)
		{
			playerCurrencyUpdateDelegate(iCurrencyUpdateWait);
		}
	}

	/// <summary>
	/// Whether the player has iAmount diamonds (for iReason); when not, the player is told.
	/// </summary>
	public bool CheckIfEnoughDiamond(int iAmount, string iReason)
	{
		if (playerCurrency.Diamonds >= iAmount)
		{
			return true;
		}
		if (GameModel.isTestMode)
		{
			Debug.Log("Not enough diamonds for " + iReason + ": " + playerCurrency.Diamonds + "/" + iAmount);
		}
		PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "NOT_ENOUGH_DIAMOND");
		return false;
	}

	/// <summary>
	/// Takes iAmount diamonds from the purse for iReason when the player has them; the caller
	/// tells the server.
	/// </summary>
	public bool TrySpendDiamond(int iAmount, string iReason)
	{
		if (!CheckIfEnoughDiamond(iAmount, iReason))
		{
			return false;
		}
		Currency cost = new Currency(0, 0, 0, iAmount);
		ChargeCurrency(cost);
		AnalyticsModel.instance.LogItemPurchase(iReason, cost);
		return true;
	}

	public int currentLevelXPRequired
	{
		get { return GetXPRequiredForLevel(playerLevel); }
	}

	// XP to go from iLevel to the next: 100, 300, 600, 1000...
	private static int GetXPRequiredForLevel(int iLevel)
	{
		return 50 * iLevel * (iLevel + 1);
	}

	public void AddXP(int iXP)
	{
		currentXP += iXP;
		while (currentXP >= currentLevelXPRequired)
		{
			currentXP -= currentLevelXPRequired;
			playerLevel++;
		}
		if (playerCurrencyUpdateDelegate != null)
		{
			playerCurrencyUpdateDelegate(true);
		}
	}

	#endregion

	#region League and stages

	/// <summary>
	/// Points made on the current campaign stage, out of its 10.
	/// </summary>
	public int GetCurrentStageProgress()
	{
		return leaguePoints % POINTS_PER_STAGE;
	}

	/// <summary>
	/// Stars that fill the star chest: the campaign's or, from the league on, the league's.
	/// </summary>
	public int GetRolloverStarsRequiredForChest()
	{
		if (leaguePoints < LEAGUE_START_POINTS)
		{
			return ServerVarsModel.starsToOpenTreasureBoxCampaign;
		}
		return ServerVarsModel.starsToOpenTreasureBoxLeague;
	}

	/// <summary>
	/// The bonus of the equipped rings to iStatType, as a fraction (a ring stat of 5 gives 0.05);
	/// a ring with an active glowstone gives twice its stats.
	/// </summary>
	public float GetRingBonus(RingStatType iStatType)
	{
		float bonus = 0f;
		foreach (Ring ring in RingShopModel.instance.GetAllRings())
		{
			foreach (RingStat stat in ring.stats)
			{
				if (stat.ringStatID == iStatType)
				{
					bonus += ring.GlowstoneActive ? stat.magnitude * 2 : stat.magnitude;
				}
			}
		}
		return bonus / 100f;
	}

	#endregion

	#region IAP sale and ads

	public bool IsIAPSaleOn()
	{
		return GetIAPSaleTimeLeft().TotalSeconds > 0;
	}

	public TimeSpan GetIAPSaleTimeLeft()
	{
		if (iapSaleStartTime == DateTime.MinValue)
		{
			return TimeSpan.Zero;
		}
		return iapSaleStartTime.AddHours(ServerVarsModel.iapSalesTotalHours) - GameModel.instance.GetCurrentTime();
	}

	/// <summary>
	/// Starts the sale now; saved at once when iSaveGame.
	/// </summary>
	public void SetIAPSaleTimeToNow(bool iSaveGame)
	{
		iapSaleStartTime = GameModel.instance.GetCurrentTime();
		if (iSaveGame)
		{
			SaveGameIfSynced();
		}
	}

	public void ShowIAPSalesPanel()
	{
		IAPModel.instance.ShowBankPanel();
	}

	public void ShowIAPSalesPanelWithSoundSoon(float iDelay)
	{
		StartCoroutine(ShowIAPSalesPanelWithSoundAction(iDelay));
	}

	private IEnumerator ShowIAPSalesPanelWithSoundAction(float iDelay)
	{
		yield return new WaitForSeconds(iDelay);
		SoundController.instance.PlaySound(SoundEnum.Jingle);
		ShowIAPSalesPanel();
	}

	/// <summary>
	/// Diamonds earned from the offer wall come with the next sync, which then tells the player.
	/// </summary>
	public void SetToCheckAdsRewardOnSync()
	{
		needToCheckAdsRewardOnSync = true;
	}

	#endregion

	#region Sync and save

	/// <summary>
	/// Takes the server's "player" reply: a key that is missing leaves its value as it was. When
	/// a save was asked for (SaveGameAfterSynced), the game is saved after.
	/// </summary>
	public void SyncPlayerModel(Dictionary<string, object> iPlayer, bool iCurrencyUpdateWait)
	{
		loginName = GetString("login_name", iPlayer, loginName);
		displayName = GetString("display_name", iPlayer, displayName);
		if (iPlayer.ContainsKey("email"))
		{
			email = GHTool.GetStringFromDict("email", iPlayer);
		}
		avatarID = GHTool.GetIntFromDict("avatar_id", iPlayer, avatarID);
		countryCode = GetString("country_code", iPlayer, countryCode);
		showFlag = GHTool.GetBoolFromDict("show_flag", iPlayer, showFlag);
		isTempAccount = GHTool.GetBoolFromDict("temp_account", iPlayer, isTempAccount);
		usernameChangeCount = GHTool.GetIntFromDict("username_change_count", iPlayer, usernameChangeCount);

		leaguePoints = GHTool.GetIntFromDict("league_points", iPlayer, leaguePoints);
		object leagueRankValue = GHTool.GetEnum(typeof(LeagueRank), GHTool.GetStringFromDict("league_rank", iPlayer));
		if (leagueRankValue != null)
		{
			leagueRank = (LeagueRank)(int)leagueRankValue;
		}
		rank = GHTool.GetIntFromDict("rank", iPlayer, rank);
		isPlayerIgnored = GHTool.GetBoolFromDict("ignored", iPlayer, isPlayerIgnored);

		int diamondsBefore = playerCurrency.Diamonds;
		playerCurrency = new Currency(GHTool.GetIntFromDict("gold", iPlayer, playerCurrency.Gold),
			GHTool.GetIntFromDict("beans", iPlayer, playerCurrency.Beans), 0,
			GHTool.GetIntFromDict("diamonds", iPlayer, playerCurrency.Diamonds));
		playerLevel = GHTool.GetIntFromDict("level", iPlayer, playerLevel);
		currentXP = GHTool.GetIntFromDict("xp", iPlayer, currentXP);

		doneEvtaZoAdsFacebook = GHTool.GetBoolFromDict("done_evtazo_ads_facebook", iPlayer, doneEvtaZoAdsFacebook);
		doneEvtaZoAdsTwitter = GHTool.GetBoolFromDict("done_evtazo_ads_twitter", iPlayer, doneEvtaZoAdsTwitter);

		// A temporary account that has come this far must register.
		if (isTempAccount && leaguePoints >= ServerVarsModel.pointToForceAccountCreation)
		{
			forceAccountCreation = true;
		}

		playerSynced = true;

		if (needToCheckAdsRewardOnSync && playerCurrency.Diamonds > diamondsBefore)
		{
			needToCheckAdsRewardOnSync = false;
			NotificationModel.instance.ShowText(LocalizationModel.instance.GetLocalizedString("FREE_DIAMOND") + ": +" + (playerCurrency.Diamonds - diamondsBefore), NotificationType.Normal);
		}

		if (needToSaveAfterSync)
		{
			needToSaveAfterSync = false;
			SaveModel.instance.SaveGame();
		}

		if (playerCurrencyUpdateDelegate != null)
		{
			playerCurrencyUpdateDelegate(iCurrencyUpdateWait);
		}
		if (playerModelSyncedDelegate != null)
		{
			playerModelSyncedDelegate();
		}
	}

	private static string GetString(string iKey, Dictionary<string, object> iDict, string iDefault)
	{
		string value = GHTool.GetStringFromDict(iKey, iDict);
		return value != null ? value : iDefault;
	}

	/// <summary>
	/// The player as the save keeps it (read back by LoadPlayerSave).
	/// </summary>
	public string GetPlayerSaveString()
	{
		Dictionary<string, object> saveDict = new Dictionary<string, object>();
		saveDict["loginName"] = loginName;
		saveDict["displayName"] = displayName;
		saveDict["authToken"] = authToken;
		saveDict["email"] = email;
		saveDict["avatarID"] = avatarID;
		saveDict["countryCode"] = countryCode;
		saveDict["showFlag"] = showFlag;
		saveDict["isTempAccount"] = isTempAccount;
		saveDict["usernameChangeCount"] = usernameChangeCount;
		saveDict["optionsLanguage"] = optionsLanguage.ToString();
		saveDict["optionsSoundVolume"] = optionsSoundVolume;
		saveDict["optionsMusicVolume"] = optionsMusicVolume;
		saveDict["optionsPushNotifications"] = optionsPushNotifications;
		saveDict["gold"] = playerCurrency.Gold;
		saveDict["beans"] = playerCurrency.Beans;
		saveDict["diamonds"] = playerCurrency.Diamonds;
		saveDict["playerLevel"] = playerLevel;
		saveDict["currentXP"] = currentXP;
		saveDict["leaguePoints"] = leaguePoints;
		saveDict["leagueRank"] = leagueRank.ToString();
		saveDict["rank"] = rank;

		List<object> tutorials = new List<object>();
		foreach (TutorialID tutorialID in completedTutorials)
		{
			tutorials.Add(tutorialID.ToString());
		}
		saveDict["completedTutorials"] = tutorials;
		List<object> weapons = new List<object>();
		foreach (WeaponID weaponID in newWeapons)
		{
			weapons.Add(weaponID.ToString());
		}
		saveDict["newWeapons"] = weapons;

		saveDict["doneEvtaZoAdsFacebook"] = doneEvtaZoAdsFacebook;
		saveDict["doneEvtaZoAdsTwitter"] = doneEvtaZoAdsTwitter;
		saveDict["iapSaleStartTime"] = iapSaleStartTime.ToString("o", CultureInfo.InvariantCulture);
		saveDict["lastIAPSalePopUpTime"] = lastIAPSalePopUpTime.ToString("o", CultureInfo.InvariantCulture);
		return Json.Serialize(saveDict);
	}

	/// <summary>
	/// Takes the player from the save (GetPlayerSaveString), the language included.
	/// </summary>
	public void LoadPlayerSave(Dictionary<string, object> iSave)
	{
		if (iSave == null)
		{
			Debug.LogError("PlayerModel.LoadPlayerSave: no player in the save");
			return;
		}
		loginName = GHTool.GetStringFromDict("loginName", iSave);
		displayName = GHTool.GetStringFromDict("displayName", iSave);
		authToken = GHTool.GetStringFromDict("authToken", iSave);
		email = GHTool.GetStringFromDict("email", iSave);
		avatarID = GHTool.GetIntFromDict("avatarID", iSave, avatarID);
		countryCode = GHTool.GetStringFromDict("countryCode", iSave);
		showFlag = GHTool.GetBoolFromDict("showFlag", iSave, showFlag);
		isTempAccount = GHTool.GetBoolFromDict("isTempAccount", iSave, isTempAccount);
		usernameChangeCount = GHTool.GetIntFromDict("usernameChangeCount", iSave, usernameChangeCount);

		object language = GHTool.GetEnum(typeof(Language), GHTool.GetStringFromDict("optionsLanguage", iSave));
		if (language != null)
		{
			LocalizationModel.instance.SetLanguage((Language)(int)language);
		}
		optionsSoundVolume = GHTool.GetIntFromDict("optionsSoundVolume", iSave, optionsSoundVolume);
		optionsMusicVolume = GHTool.GetIntFromDict("optionsMusicVolume", iSave, optionsMusicVolume);
		optionsPushNotifications = GHTool.GetIntFromDict("optionsPushNotifications", iSave, optionsPushNotifications);

		playerCurrency = new Currency(GHTool.GetIntFromDict("gold", iSave, 0), GHTool.GetIntFromDict("beans", iSave, 0), 0, GHTool.GetIntFromDict("diamonds", iSave, 0));
		playerLevel = GHTool.GetIntFromDict("playerLevel", iSave, playerLevel);
		currentXP = GHTool.GetIntFromDict("currentXP", iSave, currentXP);
		leaguePoints = GHTool.GetIntFromDict("leaguePoints", iSave, leaguePoints);
		object leagueRankValue = GHTool.GetEnum(typeof(LeagueRank), GHTool.GetStringFromDict("leagueRank", iSave));
		if (leagueRankValue != null)
		{
			leagueRank = (LeagueRank)(int)leagueRankValue;
		}
		rank = GHTool.GetIntFromDict("rank", iSave, rank);

		completedTutorials.Clear();
		foreach (object name in GetList("completedTutorials", iSave))
		{
			object tutorialID = GHTool.GetEnum(typeof(TutorialID), name as string);
			if (tutorialID != null)
			{
				completedTutorials.Add((TutorialID)(int)tutorialID);
			}
		}
		newWeapons.Clear();
		foreach (object name in GetList("newWeapons", iSave))
		{
			object weaponID = GHTool.GetEnum(typeof(WeaponID), name as string);
			if (weaponID != null)
			{
				newWeapons.Add((WeaponID)(int)weaponID);
			}
		}

		doneEvtaZoAdsFacebook = GHTool.GetBoolFromDict("doneEvtaZoAdsFacebook", iSave, doneEvtaZoAdsFacebook);
		doneEvtaZoAdsTwitter = GHTool.GetBoolFromDict("doneEvtaZoAdsTwitter", iSave, doneEvtaZoAdsTwitter);
		iapSaleStartTime = GetDate("iapSaleStartTime", iSave);
		lastIAPSalePopUpTime = GetDate("lastIAPSalePopUpTime", iSave);
	}

	private static List<object> GetList(string iKey, Dictionary<string, object> iDict)
	{
		if (iDict.ContainsKey(iKey) && iDict[iKey] is List<object>)
		{
			return (List<object>)iDict[iKey];
		}
		return new List<object>();
	}

	private static DateTime GetDate(string iKey, Dictionary<string, object> iDict)
	{
		DateTime date;
		if (DateTime.TryParse(GHTool.GetStringFromDict(iKey, iDict), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
		{
			return date;
		}
		return DateTime.MinValue;
	}

	#endregion
}
