// Stand-in for the game's ads and promotions (AdsModel: race-end ads, EvtaZo social offers, the rate and Facebook pages): there is no ad service here, so ads offer nothing; the two pages open through Application.OpenURL.
using UnityEngine;

public class AdsModel : MonoBehaviour
{
	public static AdsModel instance;

	/// <summary>
	/// The store page where the game is rated (and updated), and the game's Facebook page.
	/// </summary>
	public static string rateGameURL = "http://www.studio.example/rate";
	public static string facebookWebsiteURL = "http://www.studio.example/facebook";

	void Awake()
	{
		instance = this;
	}

	public void ShowRateGamePage()
	{
		Application.OpenURL(rateGameURL);
	}

	public void ShowFacebookWebsite()
	{
		Application.OpenURL(facebookWebsiteURL);
	}

	/// <summary>
	/// No EvtaZo offer is running, so an offer rewards no diamonds.
	/// </summary>
	public int GetEvtaZoAdsRewardAmount(EvtaZoAdsType iAdsType)
	{
		return 0;
	}

	public void DoEvtaZoAds(EvtaZoAdsType iAdsType)
	{
		Debug.Log("AdsModel.DoEvtaZoAds(" + iAdsType + "): no offer here");
	}

	public void ShowRaceEndAds()
	{
		// No ad service: there is no ad to show at the end of a race.
	}
}
