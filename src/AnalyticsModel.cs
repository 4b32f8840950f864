// Stand-in for the game's analytics (AnalyticsModel, reporting to the Swrve service): there is no analytics service here, so each event is only logged.
using UnityEngine;

/// <summary>
/// Logs the game's analytics events. Race settings and rings are taken as plain objects: the log
/// only prints them.
/// </summary>
public class AnalyticsModel : MonoBehaviour
{
	/// <summary>
	/// The Swrve resource that holds the server vars (ServerVarsModel.UpdateServerVars).
	/// </summary>
	public const string SERVER_VARS_ID = "server_vars";

	public static AnalyticsModel instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The analytics name of an item and what was bought for it, e.g. "WeaponShop_Upgrade". A
	/// string item is taken as its own name.
	/// </summary>
	public string GetItemString(object iItem, PurchaseType iPurchaseType)
	{
		string itemName;
		if (iItem is string)
		{
			itemName = (string)iItem;
		}
		else if (iItem is Object)
		{
			itemName = ((Object)iItem).name;
		}
		else
		{
			itemName = iItem.ToString();
		}
		return itemName + "_" + iPurchaseType;
	}

	public void LogItemPurchase(object iItem, Currency iCost, PurchaseType iPurchaseType)
	{
		LogItemPurchase(GetItemString(iItem, iPurchaseType), iCost);
	}

	public void LogItemPurchase(string iItemName, Currency iCost)
	{
		LogEvent("purchase." + iItemName, CostString(iCost));
	}

	public void LogSpeedUpItem(string iSource, Currency iCost)
	{
		LogEvent("speed_up." + iSource, CostString(iCost));
	}

	public void LogAccountRegistered(bool iIsTempAccount)
	{
		LogEvent("account.registered", iIsTempAccount ? "temp" : "full");
	}

	public void LogWeldRing(object iRing)
	{
		LogEvent("ring.weld", iRing.ToString());
	}

	public void LogSalvageRing(object iRing)
	{
		LogEvent("ring.salvage", iRing.ToString());
	}

	public void LogIsLastGameMasterClient(bool iIsMasterClient)
	{
		LogEvent("race.master_client", iIsMasterClient.ToString());
	}

	public void LogRaceFinish(object iRaceSettings, int iPosition)
	{
		LogEvent("race.finish", iRaceSettings + " position " + iPosition);
	}

	public void LogQuitRace(object iRaceSettings)
	{
		LogEvent("race.quit", iRaceSettings + string.Empty);
	}

	public void LogRaceDropped(object iRaceSettings, string iCause)
	{
		LogEvent("race.dropped", iRaceSettings + " cause " + iCause);
	}

	public void HandleEndOfRace()
	{
		LogEvent("race.end", string.Empty);
	}

	private string CostString(Currency iCost)
	{
		return "gold " + iCost.Gold + ", beans " + iCost.Beans + ", diamonds " + iCost.Diamonds;
	}

	private void LogEvent(string iEvent, string iPayload)
	{
		Debug.Log("Analytics: " + iEvent + " " + iPayload);
	}
}
