// Stand-in for Tapjoy's Unity plugin (TapjoyPlugin): an ad service that offers nothing here, so the offer wall never opens.
using UnityEngine;

public class TapjoyPlugin
{
	public static void ShowOffers()
	{
		Debug.Log("TapjoyPlugin.ShowOffers: no offers here");
	}
}
