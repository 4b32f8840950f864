using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's client of its server. Each call posts its parameters and the player's auth token as
/// one JSON object to the server address followed by the call name (for example
/// http://127.0.0.1:5080/GetServerTime), then hands the JSON reply to the caller's success delegate,
/// or the error code and message to its failure delegate, each with the sender id the caller gave.
/// </summary>
public class ServerController : MonoBehaviour {
	
	/////////////////////////////////////////////////////////////////////////////////
	// ServerController instance                                                   //
	/////////////////////////////////////////////////////////////////////////////////
	public static ServerController instance;
	
	/////////////////////////////////////////////////////////////////////////////////
	// Delegates                                                                   //
	/////////////////////////////////////////////////////////////////////////////////
	public delegate void ConnectionSuccessfulDelegate(Dictionary<string, object> iResult, object iSenderID);
	public delegate void ConnectionFailedDelegate(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID);
	/// <summary>
	/// A diamond purchase endpoint (speed-up or instant upgrade) handed to a purchase panel; the
	/// panel calls it with the diamond cost it showed the player.
	/// </summary>
	public delegate void ServerCallDelegate(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID);
	
	/////////////////////////////////////////////////////////////////////////////////
	// Constants                                                                   //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Used when the GAME_SERVER_URL setting is empty; the host sets it from its --server option.
	/// </summary>
	public const string DEFAULT_SERVER_URL = "http://127.0.0.1:5080/";
	/// <summary>
	/// The error message the server gives for an unknown or replaced auth token.
	/// </summary>
	public const string INVALID_TOKEN = "INVALID_TOKEN";
	/// <summary>
	/// The error code handed to the failure delegate when no reply came at all.
	/// </summary>
	public const string CONNECTION_FAILED = "CONNECTION_FAILED";
	
	private string serverURL;
	/// <summary>
	/// False until the server time sync succeeds, and false again after a call gets no reply.
	/// </summary>
	private bool hasInternet;
	/// <summary>
	/// When each call (name and body) was last sent, in seconds since start-up.
	/// </summary>
	private Dictionary<string, float> lastCallTimes = new Dictionary<string, float>();
	
	/////////////////////////////////////////////////////////////////////////////////
	// MonoBehaviour methods                                                       //
	/////////////////////////////////////////////////////////////////////////////////
	void Awake() {
		instance = this;
		
		serverURL = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if(string.IsNullOrEmpty(serverURL)) {
			serverURL = DEFAULT_SERVER_URL;
		}
		if(!serverURL.EndsWith("/")) {
			serverURL += "/";
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Connection state                                                            //
	/////////////////////////////////////////////////////////////////////////////////
	public bool HasInternet() {
		return hasInternet;
	}
	
	public void SetHasInternet() {
		hasInternet = true;
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Reading replies                                                             //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// A missing or null key gives 0.
	/// </summary>
	public static int GetIntFromResponseData(string iKey, Dictionary<string, object> iResult) {
		if(iResult == null || !iResult.ContainsKey(iKey) || iResult[iKey] == null) {
			return 0;
		}
		return (int)double.Parse(iResult[iKey].ToString(), System.Globalization.CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// A missing or null key gives false.
	/// </summary>
	public static bool GetBoolFromResponseData(string iKey, Dictionary<string, object> iResult) {
		if(iResult == null || !iResult.ContainsKey(iKey) || iResult[iKey] == null) {
			return false;
		}
		return bool.Parse(iResult[iKey].ToString());
	}
	
	/// <summary>
	/// A missing or null key gives null.
	/// </summary>
	public static string GetStringFromResponseData(string iKey, Dictionary<string, object> iResult) {
		if(iResult == null || !iResult.ContainsKey(iKey) || iResult[iKey] == null) {
			return null;
		}
		return iResult[iKey].ToString();
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Sending calls                                                               //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Adds the auth token, drops the call if the same call with the same parameters was sent less
	/// than ServerVarsModel.minSecondToMakeSameServerCall seconds ago, and starts the request after
	/// iDelay seconds.
	/// </summary>
	private void SendServerCall(string iCallName, Dictionary<string, object> iParameters, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID, float iDelay = 0f) {
		// PlayerModel can still be missing when the first time sync goes out.
		iParameters["auth_token"] = PlayerModel.instance != null ? PlayerModel.instance.authToken : null;
		string body = MiniJSON2.Json.Serialize(iParameters);
		
		string callKey = iCallName + body;
		float now = Time.realtimeSinceStartup;
		if(lastCallTimes.ContainsKey(callKey) && now - lastCallTimes[callKey] < ServerVarsModel.minSecondToMakeSameServerCall) {
			Debug.Log("Server call " + iCallName + " repeated too soon, dropped.");
			return;
		}
		lastCallTimes[callKey] = now;
		
		StartCoroutine(ServerCallAction(iCallName, body, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, iDelay));
	}
	
	private IEnumerator ServerCallAction(string iCallName, string iBody, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID, float iDelay) {
		if(iDelay > 0f) {
			yield return new WaitForSeconds(iDelay);
		}
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		WWW www = new WWW(serverURL + iCallName, System.Text.Encoding.UTF8.GetBytes(iBody), headers);
		yield return www;
		
		Dictionary<string, object> result = MiniJSON2.Json.Deserialize(www.text) as Dictionary<string, object>;
		
		// No reply from the server at all: the connection is gone.
		if(result == null) {
			hasInternet = false;
			Debug.LogError("Server call " + iCallName + " got no reply: " + www.error);
			if(iConnectionFailedHandler != null) {
				iConnectionFailedHandler(CONNECTION_FAILED, www.error, null, iSenderID);
			}
			yield break;
		}
		
		// The server refused the call: its reply carries the error code and message.
		if(www.error != null) {
			string errorCode = GetStringFromResponseData("error_code", result);
			string errorMessage = GetStringFromResponseData("error_message", result);
			Debug.Log("Server call " + iCallName + " failed: " + errorCode + " " + errorMessage);
			
			if(errorMessage == INVALID_TOKEN && LoadingModel.instance != null) {
				LoadingModel.instance.HandleInvalidToken();
			}
			if(iConnectionFailedHandler != null) {
				iConnectionFailedHandler(errorCode, errorMessage, result, iSenderID);
			}
			yield break;
		}
		
		if(iConnectionSuccessfulHandler != null) {
			iConnectionSuccessfulHandler(result, iSenderID);
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Server time                                                                 //
	/////////////////////////////////////////////////////////////////////////////////
	public void GetServerTime(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("GetServerTime", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Account                                                                     //
	/////////////////////////////////////////////////////////////////////////////////
	public void CheckIfPlayerExists(string iDeviceID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["device_id"] = iDeviceID;
		SendServerCall("CheckIfPlayerExists", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// With a token of an account that has no password yet, that account is registered; otherwise
	/// a new account is made. Empty name and password make a temporary account.
	/// </summary>
	public void RegisterUserAccount(float iDelay, string iPassword, string iEmail, string iLoginName, int iAvatarID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["password"] = iPassword;
		parameters["email"] = iEmail;
		parameters["login_name"] = iLoginName;
		parameters["avatar_id"] = iAvatarID;
		parameters["device_id"] = PlayerModel.GetAdvertisingID();
		SendServerCall("RegisterUserAccount", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, iDelay);
	}
	
	public void LoginUserAccount(float iDelay, string iLoginName, string iPassword, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["login_name"] = iLoginName;
		parameters["password"] = iPassword;
		parameters["device_id"] = PlayerModel.GetAdvertisingID();
		SendServerCall("LoginUserAccount", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, iDelay);
	}
	
	/// <summary>
	/// Succeeds when the name is free; fails with 409 when it is taken.
	/// </summary>
	public void CheckUserNameTaken(string iLoginName, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["login_name"] = iLoginName;
		SendServerCall("CheckUserNameTaken", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The first rename is free; the server charges each later one the diamond cost sent (403
	/// without them). Its reply carries the new rename count and diamonds, which the player takes
	/// before the caller hears of it.
	/// </summary>
	public void ChangeLoginName(string iLoginName, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["login_name"] = iLoginName;
		parameters["diamond_cost"] = ServerVarsModel.diamondCostChangeName;
		SendServerCall("ChangeLoginName", parameters, delegate(Dictionary<string, object> iResult, object iSender) {
			PlayerModel.instance.SyncPlayerModel(iResult, false);
			if(iConnectionSuccessfulHandler != null) {
				iConnectionSuccessfulHandler(iResult, iSender);
			}
		}, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpdateUserEmail(float iDelay, string iEmail, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["email"] = iEmail;
		SendServerCall("UpdateUserEmail", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, iDelay);
	}
	
	public void UpdateUserPassword(float iDelay, string iOldPassword, string iNewPassword, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["old_password"] = iOldPassword;
		parameters["new_password"] = iNewPassword;
		SendServerCall("UpdateUserPassword", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, iDelay);
	}
	
	public void UpdateAvatar(int iAvatarID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["avatar_id"] = iAvatarID;
		SendServerCall("UpdateAvatar", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpdateGeolocation(bool iShowFlag, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["show_flag"] = iShowFlag;
		SendServerCall("UpdateGeolocation", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void FacebookDisplayRealName(bool iDisplayRealName, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["display_real_name"] = iDisplayRealName;
		SendServerCall("FacebookDisplayRealName", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Player                                                                      //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The reply has one key for each model asked for ("shops", "weapons", "monsters", "stats",
	/// "player", "rings", "achievements", "thieves").
	/// </summary>
	public void SyncPlayerModels(string[] iModels, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["models"] = iModels;
		SendServerCall("SyncPlayerModels", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// iBought is the gold and beans the diamonds buy, if any; the server adds them to the player.
	/// </summary>
	public void SpendDiamonds(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null, Currency iBought = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["diamond_cost"] = iDiamondCost;
		parameters["gold_bought"] = iBought != null ? iBought.Gold : 0;
		parameters["beans_bought"] = iBought != null ? iBought.Beans : 0;
		SendServerCall("SpendDiamonds", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The server charges the costume's diamond price from the customization table (the client's data).
	/// </summary>
	public void PurchaseCustomization(CharacterCustomization iCustomization, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["customization"] = (int)iCustomization;
		parameters["diamond_cost"] = PlayerCustomizationModel.instance.GetCustomizationCost(iCustomization).Diamonds;
		SendServerCall("PurchaseCustomization", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void EquipCustomization(CharacterCustomization iCustomization, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["customization"] = (int)iCustomization;
		SendServerCall("EquipCustomization", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void WinThiefRace(string iThiefID, int iStars, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler = null, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["thief_id"] = iThiefID;
		parameters["stars"] = iStars;
		SendServerCall("WinThiefRace", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void LoseThiefRace(string iThiefID, int iStars, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler = null, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["thief_id"] = iThiefID;
		parameters["stars"] = iStars;
		SendServerCall("LoseThiefRace", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// A race's result (its type, campaign stage or -1, final place and stars), with what the client's tables make of
	/// it (the place's league points, the prize, the XP) and the stars that fill the player's chest. The reply has the
	/// league points, the stars toward the chest and the energy pack parts before and after, the gems of a chest
	/// that filled and the player's gems.
	/// </summary>
	public void ReportRaceResult(RaceType iRaceType, int iStage, int iPlace, int iStars, int iPoints, Currency iPrize, int iXP, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["race_type"] = iRaceType.ToString();
		parameters["stage"] = iStage;
		parameters["place"] = iPlace;
		parameters["stars"] = iStars;
		parameters["points"] = iPoints;
		parameters["gold"] = iPrize.Gold;
		parameters["beans"] = iPrize.Beans;
		parameters["xp"] = iXP;
		parameters["chest_stars"] = PlayerModel.instance.GetRolloverStarsRequiredForChest();
		SendServerCall("ReportRaceResult", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// iStart is the first rank wanted (1 is the top player) and iCount how many.
	/// </summary>
	public void GetLegendaryLeaderboard(int iStart, int iCount, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["start"] = iStart;
		parameters["count"] = iCount;
		SendServerCall("GetLegendaryLeaderboard", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void ReportCrash(DateTime iTime, string iMessage, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["time"] = iTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		parameters["message"] = iMessage;
		SendServerCall("ReportCrash", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Buildings: upgrade, upgrade complete, instant upgrade, speed-up             //
	/////////////////////////////////////////////////////////////////////////////////
	public void UpgradeWeaponShop(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeWeaponShop", CostParameters(WeaponShopModel.instance), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeWeaponShopComplete(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeWeaponShopComplete", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeWeaponShopInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("UpgradeWeaponShopInstant", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, WeaponShopModel.instance.CurrentUpgradeXPReward);
	}
	
	public void SpeedUpWeaponShop(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("SpeedUpWeaponShop", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeMonsterShop(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeMonsterShop", CostParameters(MonsterShopModel.instance), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeMonsterShopComplete(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeMonsterShopComplete", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeMonsterShopInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("UpgradeMonsterShopInstant", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, MonsterShopModel.instance.CurrentUpgradeXPReward);
	}
	
	public void SpeedUpMonsterShop(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("SpeedUpMonsterShop", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeGoldVault(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeGoldVault", CostParameters(GoldVaultModel.instance), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeGoldVaultComplete(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeGoldVaultComplete", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeGoldVaultInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("UpgradeGoldVaultInstant", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, GoldVaultModel.instance.CurrentUpgradeXPReward);
	}
	
	public void SpeedUpGoldVault(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("SpeedUpGoldVault", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// Stores the gold waiting in the vault; with iClaimCollected it moves to the player.
	/// </summary>
	public void UpdateGold(int iCollectedAmount, bool iClaimCollected, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["collected_amount"] = iCollectedAmount;
		parameters["claim_collected"] = iClaimCollected;
		SendServerCall("UpdateGold", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpdateEnergy(int iEnergy, int iEnergyPacks, int iEnergyPackParts, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["energy"] = iEnergy;
		parameters["energy_packs"] = iEnergyPacks;
		parameters["energy_pack_parts"] = iEnergyPackParts;
		SendServerCall("UpdateEnergy", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeRingShop(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeRingShop", CostParameters(RingShopModel.instance), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeRingShopComplete(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeRingShopComplete", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeRingShopInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("UpgradeRingShopInstant", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, RingShopModel.instance.CurrentUpgradeXPReward);
	}
	
	public void SpeedUpRingShop(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("SpeedUpRingShop", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeAcademy(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeAcademy", CostParameters(AcademyModel.instance), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeAcademyComplete(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("UpgradeAcademyComplete", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeAcademyInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("UpgradeAcademyInstant", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID, AcademyModel.instance.CurrentUpgradeXPReward);
	}
	
	public void SpeedUpAcademy(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		SendDiamondCall("SpeedUpAcademy", iDiamondCost, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// What a purchase or an upgrade on the timer is by the client's own tables, for the server to keep too: the gold and
	/// beans the player pays (charged once the call succeeds), the XP it gives (a purchase's at once, an upgrade's when it
	/// completes) and how long the upgrade runs, in minutes as the client times it.
	/// </summary>
	private static Dictionary<string, object> CostParameters(Currency iCost, float iMinutes, int iXP) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["gold_cost"] = iCost.Gold;
		parameters["bean_cost"] = iCost.Beans;
		parameters["minutes"] = iMinutes;
		parameters["xp"] = iXP;
		return parameters;
	}
	
	private static Dictionary<string, object> CostParameters(Upgradables iItem) {
		return CostParameters(iItem.CurrentUpgradeCost, iItem.CurrentUpgradeDuration, iItem.CurrentUpgradeXPReward);
	}
	
	private static Dictionary<string, object> CostParameters(UpgradableBuildings iBuilding) {
		return CostParameters(iBuilding.CurrentUpgradeCost, iBuilding.CurrentUpgradeDuration, iBuilding.CurrentUpgradeXPReward);
	}
	
	/// <summary>
	/// iXP is the XP an instant upgrade gives by the client's tables.
	/// </summary>
	private void SendDiamondCall(string iCallName, int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID, int iXP = 0) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["diamond_cost"] = iDiamondCost;
		parameters["xp"] = iXP;
		SendServerCall(iCallName, parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Weapons                                                                     //
	/////////////////////////////////////////////////////////////////////////////////
	public void BuyWeapon(WeaponID iWeaponID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(WeaponShopModel.instance.GetWeaponInfo(iWeaponID));
		parameters["weapon_type"] = (int)iWeaponID;
		SendServerCall("BuyWeapon", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The sender is the weapon's WeaponID, whose upgrade cost the server charges.
	/// </summary>
	public void UpgradeWeapon(string iWeaponUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(WeaponShopModel.instance.GetWeaponInfo((WeaponID)iSenderID));
		parameters["weapon_id"] = iWeaponUUID;
		SendServerCall("UpgradeWeapon", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeWeaponComplete(string iWeaponUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendItemCall("UpgradeWeaponComplete", "weapon_id", iWeaponUUID, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// Upgrades at once the weapon whose WeaponInfo is the sender: by its UUID when owned, else buys it by its type.
	/// </summary>
	public void UpgradeWeaponInstant(int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["diamond_cost"] = iDiamondCost;
		WeaponInfo weapon = iSenderID as WeaponInfo;
		if(weapon != null) {
			parameters["weapon_type"] = (int)weapon.weaponID;
			parameters["weapon_id"] = weapon.Level == 0 ? null : WeaponShopModel.instance.GetWeaponUUID(weapon.weaponID);
			parameters["xp"] = weapon.CurrentUpgradeXPReward;
		}
		SendServerCall("UpgradeWeaponInstant", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void EquipWeapon(string iWeaponUUID, WeaponType iWeaponType, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["weapon_id"] = iWeaponUUID;
		parameters["weapon_slot"] = iWeaponType.ToString();
		SendServerCall("EquipWeapon", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// iSelections maps weapon slot names (WeaponType) to weapon UUIDs.
	/// </summary>
	public void EquipWeapons(Dictionary<string, string> iSelections, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["weapons"] = iSelections;
		SendServerCall("EquipWeapons", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	private void SendItemCall(string iCallName, string iKey, string iUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters[iKey] = iUUID;
		SendServerCall(iCallName, parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Monsters                                                                    //
	/////////////////////////////////////////////////////////////////////////////////
	public void BuyMonster(MonsterID iMonsterID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(MonsterShopModel.instance.GetMonsterInfo(iMonsterID));
		parameters["monster_type"] = (int)iMonsterID;
		SendServerCall("BuyMonster", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void HatchMonster(MonsterID iMonsterID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(MonsterShopModel.instance.GetMonsterInfo(iMonsterID));
		parameters["monster_type"] = (int)iMonsterID;
		SendServerCall("HatchMonster", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The sender is the monster's MonsterID, whose upgrade cost the server charges.
	/// </summary>
	public void UpgradeMonster(string iMonsterUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(MonsterShopModel.instance.GetMonsterInfo((MonsterID)iSenderID));
		parameters["monster_id"] = iMonsterUUID;
		SendServerCall("UpgradeMonster", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeMonsterComplete(string iMonsterUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendItemCall("UpgradeMonsterComplete", "monster_id", iMonsterUUID, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeMonsterInstant(string iMonsterUUID, int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["monster_id"] = iMonsterUUID;
		parameters["diamond_cost"] = iDiamondCost;
		parameters["xp"] = ((MonsterInfo)iSenderID).CurrentUpgradeXPReward;
		SendServerCall("UpgradeMonsterInstant", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The sender is the monster's MonsterID: the server takes the gems of its evolve cost (keyed as the gem counts are)
	/// and gives the XP, as the client does.
	/// </summary>
	public void EvolveMonster(string iMonsterUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		MonsterInfo monster = MonsterShopModel.instance.GetMonsterInfo((MonsterID)iSenderID);
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["xp"] = monster.CurrentUpgradeXPReward;
		Dictionary<string, int> gems = new Dictionary<string, int>();
		foreach(KeyValuePair<Gem, int> gem in monster.CurrentEvolveCost) {
			gems[GemKey(gem.Key.color, gem.Key.level)] = gem.Value;
		}
		parameters["gem_cost"] = gems;
		parameters["monster_id"] = iMonsterUUID;
		SendServerCall("EvolveMonster", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void SelectMonster(string iMonsterUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendItemCall("SelectMonster", "monster_id", iMonsterUUID, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// Stores the beans waiting in the monster shop; with iClaimCollected they move to the player.
	/// </summary>
	public void UpdateBeans(int iCollectedAmount, bool iClaimCollected, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["collected_amount"] = iCollectedAmount;
		parameters["claim_collected"] = iClaimCollected;
		SendServerCall("UpdateBeans", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Academy stats                                                               //
	/////////////////////////////////////////////////////////////////////////////////
	public void UpgradeStat(AcademyType iAcademyType, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = CostParameters(AcademyModel.instance.GetAcademyInfo(iAcademyType));
		parameters["stat_type"] = (int)iAcademyType;
		SendServerCall("UpgradeStat", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeStatComplete(AcademyType iAcademyType, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["stat_type"] = (int)iAcademyType;
		SendServerCall("UpgradeStatComplete", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void UpgradeStatInstant(AcademyType iAcademyType, int iDiamondCost, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler, object iSenderID) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["stat_type"] = (int)iAcademyType;
		parameters["diamond_cost"] = iDiamondCost;
		parameters["xp"] = ((AcademyInfo)iSenderID).CurrentUpgradeXPReward;
		SendServerCall("UpgradeStatInstant", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Rings                                                                       //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The gem is sent as its key, and the weld's duration (the gem level's weld time, in hours) in minutes.
	/// </summary>
	public void WeldRing(GemColor iGemColor, int iGemLevel, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["gem_key"] = GemKey(iGemColor, iGemLevel);
		parameters["minutes"] = RingShopModel.instance.weldTimes[iGemLevel - 1] * 60;
		SendServerCall("WeldRing", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// "red_1" for a level 1 red gem, as the gem counts are keyed.
	/// </summary>
	private static string GemKey(GemColor iGemColor, int iGemLevel) {
		return iGemColor.ToString().ToLowerInvariant() + "_" + iGemLevel;
	}
	
	public void CollectRing(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("CollectRing", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void EquipRing(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("EquipRing", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void SalvageRing(string iRingUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendItemCall("SalvageRing", "ring_id", iRingUUID, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	public void AttachGlowstoneToRing(string iRingUUID, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendItemCall("AttachGlowstoneToRing", "ring_id", iRingUUID, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Friends and chat                                                            //
	/////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The player of that login name, as the chat save holds a player (FriendsInfo.LoadInfo); fails
	/// with 404 PLAYER_NOT_FOUND for a name no player has.
	/// </summary>
	public void GetPlayerInfo(string iLoginName, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["login_name"] = iLoginName;
		SendServerCall("GetPlayerInfo", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// Adds the player of that login name to the player's friends; the reply is that player, as
	/// GetPlayerInfo gives it.
	/// </summary>
	public void AddFriend(string iLoginName, ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["login_name"] = iLoginName;
		SendServerCall("AddFriend", parameters, iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
	
	/// <summary>
	/// The status updates from other players since the last call: "updates", a list of user,
	/// status and, when the update carries a chat message, message (sender, text, time).
	/// </summary>
	public void GetFriendUpdates(ConnectionSuccessfulDelegate iConnectionSuccessfulHandler, ConnectionFailedDelegate iConnectionFailedHandler = null, object iSenderID = null) {
		SendServerCall("GetFriendUpdates", new Dictionary<string, object>(), iConnectionSuccessfulHandler, iConnectionFailedHandler, iSenderID);
	}
}
