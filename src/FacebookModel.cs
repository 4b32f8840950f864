// Stand-in for the game's Facebook sign-in (FacebookModel, over the Facebook SDK): there is no Facebook here, so the player is never signed in: no link, no id, no name, no picture, and login and link attempts fail through the callbacks callers pass.
using UnityEngine;
using System.Collections;

public class FacebookModel : MonoBehaviour
{
	public static FacebookModel instance;

	/// <summary>
	/// Never signed in, so the account is never linked and has no Facebook id, real name or
	/// profile picture.
	/// </summary>
	public bool isLinkedToFacebook = false;
	public string facebookID = null;
	public string realName = string.Empty;
	public Texture profilePicture { get { return null; } }

	/// <summary>
	/// Whether the real name is shown to others; the account settings panel sends it to the
	/// server when it closes.
	/// </summary>
	public bool displayRealName = false;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The Facebook SDK is not here, so the Facebook login button is hidden.
	/// </summary>
	public static bool CanDoFacebook()
	{
		return false;
	}

	public void ShowRealName(bool iShow)
	{
		displayRealName = iShow;
	}

	/// <summary>
	/// Would load a friend's profile picture onto iPicture; without Facebook there is no picture
	/// to load, and iPicture keeps what it shows.
	/// </summary>
	public IEnumerator GetFBPic(string iFacebookID, GameObject iPicture, bool iIsFriend)
	{
		yield break;
	}

	/// <summary>
	/// Answer to AccountController.LoginWithFacebook.
	/// </summary>
	public static void LoginWithFacebookHandler(bool iSuccess, string iErrorMessage)
	{
		if (!iSuccess)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "LOGIN_FAILED", iErrorMessage);
		}
	}

	/// <summary>
	/// Answer to AccountController.LinkWithFacebook.
	/// </summary>
	public static void LinkWithFacebookHandler(bool iSuccess, string iErrorMessage)
	{
		if (!iSuccess)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", iErrorMessage);
		}
		else if (AccountController.accountInfoUpdatedDelegate != null)
		{
			AccountController.accountInfoUpdatedDelegate(null);
		}
	}

	/// <summary>
	/// Answer to AccountController.UnlinkFacebook.
	/// </summary>
	public static void UnlinkWithFacebookHandler(bool iSuccess, string iErrorMessage)
	{
		if (!iSuccess)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", iErrorMessage);
		}
		else if (AccountController.accountInfoUpdatedDelegate != null)
		{
			AccountController.accountInfoUpdatedDelegate(null);
		}
	}
}
