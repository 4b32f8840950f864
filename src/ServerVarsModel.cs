/*
 * Holds game-tuning values as static fields with built-in defaults, which UpdateServerVars
 * overwrites from a remote resource, and keeps an offset between device UTC and server time. On
 * Start it asks ServerController for the server time. The success handler turns the reply into
 * timeOffset, allowing for half the round trip, then notifies syncedServerTimeDelegate and marks
 * the connection as available. The failure handler shows the reconnect panel instead.
 * GetCurrentServerTime applies the stored offset to the device clock, and other code reaches these
 * methods through the static instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ServerVarsModel : MonoBehaviour {
	
	/////////////////////////////////////////////////////////////////////////////////
	// ServerVarsModel instance and static variables                               //
	/////////////////////////////////////////////////////////////////////////////////
	private static ServerVarsModel sharedInstance;
	
	/// <summary>
	/// Returns whichever component last ran Awake, and null before any has run, so callers in other
	/// Awake methods may not see it yet.
	/// </summary>
	public static ServerVarsModel instance {
		get {
			return sharedInstance;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Server vars                                                                 //
	/////////////////////////////////////////////////////////////////////////////////
	public static int secondsToResetGame = 60;
	/// <summary>
	/// Compared as a plain string field here, and UpdateServerVars falls back to "0.0.0" rather
	/// than this initializer when the attribute is missing.
	/// </summary>
	public static string minVersion = "1.0.0";
	public static bool needToVerifyIAP = true;
	/// <summary>
	/// UpdateServerVars writes into indexes 0 to 5 of this same array, so it must keep at least six
	/// elements, and any reference to it held elsewhere sees the new values.
	/// </summary>
	public static int[] iapRewards = {180, 500, 1200, 3100, 6500, 14000};
	/// <summary>
	/// Filled in place at indexes 0 and 1 by UpdateServerVars, so it needs at least two elements.
	/// </summary>
	public static int[] specialIAPRewards = {750, 8000};
	public static int diamondCostSecond = 1;
	public static int diamondCostMinute = 1;
	public static int diamondCostHour = 15;
	public static int diamondCostDay = 220;
	public static int diamondCostWeek = 800;
	public static int diamondCostResourceBase = 5;
	public static float diamondCostThiefRetryMultipler = 0.25f;
	public static int starsToOpenTreasureBoxCampaign = 2500;
	public static int starsToOpenTreasureBoxLeague = 1500;
	public static float minResourcePercentageToCollect = 0.005f;
	public static float botDistanceToSlowDown = 12;
	public static float betaBotWeaponLevelMultiplier = 100;
	public static int diamondCostChangeName = 100;
	public static int freeDiamondsMin = 2;
	public static int freeDiamondsMax = 5;
	public static int freeDiamondsSpawnMinutesMin = 15;
	public static int freeDiamondsSpawnMinutesMax = 1440;
	public static int botWeaponLevelOffset = 0;
	public static int botThiefLevelReduction = 2;
	public static int botMainThiefMinLevel = 1;
	public static float goldGenerationLPMultiplier = 0.005f;
	public static float goldGenerationEarlyPerStage = 7.0f;
	public static int goldGenerationEarlyLeaguePoint = 1500;
	public static int pointToForceAccountCreation = 120;
	public static float maxBotHazardReduction = 0.8f;
	public static int lordRemusLevel = 50;
	public static float lobbyAutoCloseRoomTime = 5;
	public static float lobbyDelayTime = 2;
	public static float lobbyBackButtonShowUpTime = 40;
	public static bool canDoThemeJoinForCampaign = true;
	public static int pointsToRateGame = 110;
	public static bool canDoRaceGameAds = true;
	public static bool canDoTapjoyOfferWall = false;
	public static int refillEnergyDiamondCost = 50;
	public static int iapSalesTotalHours = 24;
	public static int iapSalesFreeChar1 = 46;
	public static int iapSalesFreeChar2 = 36;
	public static float minSecondToMakeSameServerCall = 0.1f;
	public static bool reportFailedIAP = true;
	public static int numGamesToSyncServerVars = 5;
	public static int dungeonStartPoint = 300;
	public static float emoticonDuration = 2.0f;
	public static float emoticonCooldown = 5.0f;
	public static int maxLegendaryPlayers = 200;
	public static int maxTownCharacters = 6;
	public static string privacyURL = "http://www.studio.example/privacy";
	
	/////////////////////////////////////////////////////////////////////////////////
	// Server time variables                                                       //
	/////////////////////////////////////////////////////////////////////////////////
	private TimeSpan timeOffset = TimeSpan.Zero;
	
	/// <summary>
	/// Stamped just before each request so the success handler can measure the round trip; a second
	/// sync started before the first answers overwrites it.
	/// </summary>
	private DateTime syncServerTimeStartTime;
	
	/// <summary>
	/// Takes no arguments; listeners learn the new time by calling GetCurrentServerTime.
	/// </summary>
	public delegate void SyncedServerTimeDelegate ();
	/// <summary>
	/// Invoked only after a successful sync, never on failure; assigning with = replaces earlier
	/// listeners, while += adds to them.
	/// </summary>
	public SyncedServerTimeDelegate syncedServerTimeDelegate;
	
	/////////////////////////////////////////////////////////////////////////////////
	// MonoBehavior methods                                                        //
	/////////////////////////////////////////////////////////////////////////////////
	
	// Awake is called first
	void Awake() {
		// With more than one of these components, the last one to wake becomes the shared
		// instance.
		sharedInstance = this;
	}
	
	// Use this for initialization
	void Start() {
	    // Relies on ServerController.instance already being set when Start runs, since the request
	    // goes out immediately.
	    SyncServerTime();
	}
	
	// Update is called once per frame
	void Update() {
	
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Class methods                                                               //
	/////////////////////////////////////////////////////////////////////////////////
	public void UpdateServerVars(Swrve.ResourceManager.SwrveResourceManager resourceManager) {
		// Each value is read from the attribute of the same name on the SERVER_VARS_ID resource,
		// and the third argument is used when that attribute is absent. For minVersion,
		// botDistanceToSlowDown and canDoTapjoyOfferWall, that fallback differs from the field's
		// initializer, so a missing attribute still changes the value.
		secondsToResetGame = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "secondsToResetGame", 60);
		minVersion = resourceManager.GetResourceAttribute<string>(AnalyticsModel.SERVER_VARS_ID, "minVersion", "0.0.0");
		needToVerifyIAP = resourceManager.GetResourceAttribute<bool>(AnalyticsModel.SERVER_VARS_ID, "needToVerifyIAP", true);
		// The six slots of iapRewards map to attributes iapRewards1 to iapRewards6, one-based on
		// the remote side and zero-based here.
		iapRewards[0] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards1", 180);
		iapRewards[1] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards2", 500);
		iapRewards[2] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards3", 1200);
		iapRewards[3] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards4", 3100);
		iapRewards[4] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards5", 6500);
		iapRewards[5] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapRewards6", 14000);
		specialIAPRewards[0] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "specialIAPRewards1", 750);
		specialIAPRewards[1] = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "specialIAPRewards2", 8000);
		diamondCostSecond = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostSecond", 1);
		diamondCostMinute = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostMinute", 1);
		diamondCostHour = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostHour", 15);
		diamondCostDay = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostDay", 220);
		diamondCostWeek = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostWeek", 800);
		diamondCostResourceBase = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "diamondCostResourceBase", 5);
		diamondCostThiefRetryMultipler = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "diamondCostThiefRetryMultipler", 0.25f);
		starsToOpenTreasureBoxCampaign = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "starsToOpenTreasureBoxCampaign", 2500);
		starsToOpenTreasureBoxLeague = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "starsToOpenTreasureBoxLeague", 1500);
		minResourcePercentageToCollect = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "minResourcePercentageToCollect", 0.005f);
		// Passing the current value as the fallback leaves privacyURL unchanged when the attribute
		// is missing.
		privacyURL = resourceManager.GetResourceAttribute<string>(AnalyticsModel.SERVER_VARS_ID, "privacyURL", privacyURL);
		botDistanceToSlowDown = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "botDistanceToSlowDown", 8);
		betaBotWeaponLevelMultiplier = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "betaBotWeaponLevelMultiplier", 100);
		freeDiamondsMin = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "freeDiamondsMin", 2);
		freeDiamondsMax = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "freeDiamondsMax", 5);
		freeDiamondsSpawnMinutesMin = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "freeDiamondsSpawnMinutesMin", 15);
		freeDiamondsSpawnMinutesMax = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "freeDiamondsSpawnMinutesMax", 1440);
		botWeaponLevelOffset = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "botWeaponLevelOffset", 0);
		botThiefLevelReduction = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "botThiefLevelReduction", 2);
		botMainThiefMinLevel = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "botMainThiefMinLevel", 1);
		goldGenerationLPMultiplier = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "goldGenerationLPMultiplier", 0.005f);
		goldGenerationEarlyPerStage = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "goldGenerationEarlyPerStage", 7.0f);
		goldGenerationEarlyLeaguePoint = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "goldGenerationEarlyLeaguePoint", 1500);
		pointToForceAccountCreation = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "pointToForceAccountCreation", 120);
		maxBotHazardReduction = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "maxBotHazardReduction", 0.8f);
		lordRemusLevel = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "lordRemusLevel", 50);
		lobbyAutoCloseRoomTime = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "lobbyAutoCloseRoomTime", 5);
		lobbyDelayTime = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "lobbyDelayTime", 2);
		lobbyBackButtonShowUpTime = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "lobbyBackButtonShowUpTime", 40);
		canDoThemeJoinForCampaign = resourceManager.GetResourceAttribute<bool>(AnalyticsModel.SERVER_VARS_ID, "canDoThemeJoinForCampaign", true);
		pointsToRateGame = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "pointsToRateGame", 110);
		canDoRaceGameAds = resourceManager.GetResourceAttribute<bool>(AnalyticsModel.SERVER_VARS_ID, "canDoRaceGameAds", true);
		canDoTapjoyOfferWall = resourceManager.GetResourceAttribute<bool>(AnalyticsModel.SERVER_VARS_ID, "canDoTapjoyOfferWall", true);
		refillEnergyDiamondCost = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "refillEnergyDiamondCost", 50);
		iapSalesTotalHours = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapSalesTotalHours", 24);
		iapSalesFreeChar1 = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapSalesFreeChar1", 46);
		iapSalesFreeChar2 = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "iapSalesFreeChar2", 36);
		minSecondToMakeSameServerCall = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "minSecondToMakeSameServerCall", 0.1f);
		reportFailedIAP = resourceManager.GetResourceAttribute<bool>(AnalyticsModel.SERVER_VARS_ID, "reportFailedIAP", true);
		numGamesToSyncServerVars = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "numGamesToSyncServerVars", 5);
		dungeonStartPoint = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "dungeonStartPoint", 300);
		emoticonDuration = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "emoticonDuration", 2.0f);
		emoticonCooldown = resourceManager.GetResourceAttribute<float>(AnalyticsModel.SERVER_VARS_ID, "emoticonCooldown", 5.0f);
		maxLegendaryPlayers = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "maxLegendaryPlayers", 200);
		maxTownCharacters = resourceManager.GetResourceAttribute<int>(AnalyticsModel.SERVER_VARS_ID, "maxTownCharacters", 6);
	}
	
	////////////////////////////////////////////////////////////////////////////////
	// Server time methods                                                         //
	/////////////////////////////////////////////////////////////////////////////////
	public void SyncServerTime() {
		// UtcNow is used on both ends of the measurement, so local time zone changes cannot
		// distort the round trip.
		syncServerTimeStartTime = DateTime.UtcNow;
		// The reply arrives asynchronously through one of the two handlers, so timeOffset keeps
		// its previous value, zero at first, until then.
		ServerController.instance.GetServerTime(SyncServerTimeSuccessfulHandler, SyncServerTimeFailedHandler);
	}
	
	public DateTime GetCurrentServerTime() {
		// Before any successful sync the offset is zero, so this returns the device's own UTC
		// time.
		return DateTime.UtcNow + timeOffset;
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Server call methods 																					//
	/////////////////////////////////////////////////////////////////////////////////	
	private void LoadServerVarsSuccessfulHandler(Dictionary<string, object> iResult) {
	}
	      
	private void LoadServerVarsFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID) {
	}
	
	private void LoadServerTimeSuccessfulHandler(Dictionary<string, object> iResult) {
	}
	      
	private void LoadServerTimeFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID) {
	}
	
	public void SyncServerTimeSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID) {
		// Reads the server time text from the response; any value that DateTime.TryParse rejects
		// takes the failure path below.
		String strServerTime = ServerController.GetStringFromResponseData(GHConst.field_server_time, iResult);
		DateTime serverTime;
		
		// A string that fails to parse is handled as a failed sync, and the offset is left as is.
		if(!DateTime.TryParse(strServerTime, out serverTime)) {
			// The unparsed string is passed as the error message, so it ends up in the failure
			// path with the "invalid_server_time" code.
			SyncServerTimeFailedHandler("invalid_server_time", strServerTime, iResult, iSenderID);
			return;
		}
		
		// Measures the full request-to-response time from the stamp set in SyncServerTime.
		TimeSpan loadTime = DateTime.UtcNow - syncServerTimeStartTime;
		
		// Assumes the server stamped its time halfway through the round trip. Example: the request
		// goes out at 12:00:00.0 device time, the reply arrives at 12:00:00.4, and it reports
		// 12:05:00.0. The offset is then 12:05:00.0 - 12:00:00.4 + 0.2 s, which is 4 min 59.8 s.
		timeOffset = serverTime - DateTime.UtcNow + TimeSpan.FromSeconds(loadTime.TotalSeconds * 0.5f);
		
		// The delegate is null when nothing has subscribed, so it is checked before the call.
		if(syncedServerTimeDelegate != null) {
			syncedServerTimeDelegate();
		}
		
		// Server check complete
		// This needs to be called in SyncServerTimeSuccessfulHandler
		ServerController.instance.SetHasInternet();
	}
	
	/// <summary>
	/// Does not retry on its own; it only shows the reconnect panel and logs the error code, so a
	/// new sync must be started elsewhere.
	/// </summary>
	public void SyncServerTimeFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID) {
		LoadingModel.instance.ShowReconnectPanel();	// Local time check failed : ask for Internet connection
		Debug.LogError("Sync server time failed:" + iErrorCode);
	}
	
	/// <summary>
	/// Waits 0.3 seconds and then sends a fresh request; as an iterator it only runs when passed to
	/// StartCoroutine.
	/// </summary>
	IEnumerator SyncServerTimeAgain() {
		yield return new WaitForSeconds(0.3f);
		SyncServerTime();
	}
}
