/// <summary>
/// Lists two social actions: following on Twitter and liking on Facebook.
/// </summary>
public enum EvtaZoAdsType
{
	FollowTwitter,
	LikeFacebook
}
