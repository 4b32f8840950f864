using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's account: the temporary account made for a new player, logging in with a name and
/// password, and Facebook sign-in through FacebookModel. It talks to the server only through
/// ServerController and keeps the account in PlayerModel.
/// </summary>
public class AccountController : MonoBehaviour
{
	public static AccountController instance;

	/// <summary>
	/// The answer to an account request: whether it worked and, if not, the message (or
	/// localization key) to show.
	/// </summary>
	public delegate void AccountCallback(bool iSuccess, string iErrorMessage);

	public delegate void AccountInfoUpdatedDelegate(Object iInfo);
	/// <summary>
	/// Called when the name, e-mail, avatar or login of the account changes, so whatever shows
	/// them can refresh.
	/// </summary>
	public static AccountInfoUpdatedDelegate accountInfoUpdatedDelegate;

	/// <summary>
	/// The message key given when a Facebook request cannot be made.
	/// </summary>
	private const string FACEBOOK_NOT_SIGNED_IN = "NOT_SUPPORTED";

	/// <summary>
	/// A temporary account starts with the first avatar; 0 would be the Facebook picture.
	/// </summary>
	private const int TEMP_ACCOUNT_AVATAR_ID = 1;

	/// <summary>
	/// The starting character the temporary account is made for.
	/// </summary>
	private CharacterID tempAccountCharacterID;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Registers a temporary account for this device, with no name, password or e-mail yet; the
	/// server gives it a login name and a token, and then keeps iCharacterID as its character.
	/// With the token set, the loading model's sync goes ahead. iCallback hears how it went.
	/// </summary>
	public void CreateTempAccount(AccountCallback iCallback, CharacterID iCharacterID)
	{
		if (GameModel.isTestMode)
		{
			Debug.Log("Creating a temp account for " + iCharacterID);
		}
		tempAccountCharacterID = iCharacterID;
		ServerController.instance.RegisterUserAccount(0f, string.Empty, string.Empty, string.Empty, TEMP_ACCOUNT_AVATAR_ID, new ServerController.ConnectionSuccessfulDelegate(CreateTempAccountSuccessfulHandler), new ServerController.ConnectionFailedDelegate(CreateTempAccountFailedHandler), iCallback);
	}

	private void CreateTempAccountSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		SetAccount(iResult);
		// The server keeps the starting character, so the next start-up syncs it back. The player owns it.
		CharacterCustomization startingCustomization = PlayerCustomizationModel.GetCharacterCustomizationList(tempAccountCharacterID)[0];
		ServerController.instance.EquipCustomization(startingCustomization, null);
		PlayerCustomizationModel.instance.UnlockCustomizationAction(startingCustomization);
		// The new account is saved once its first sync is in.
		PlayerModel.instance.SaveGameAfterSynced();
		AnalyticsModel.instance.LogAccountRegistered(true);

		AccountCallback callback = (AccountCallback)iSenderID;
		if (callback != null)
		{
			callback(true, string.Empty);
		}
	}

	private void CreateTempAccountFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		if (GameModel.isTestMode)
		{
			Debug.LogError("CreateTempAccount failed: " + iErrorCode + ": " + iErrorMessage);
		}
		AccountCallback callback = (AccountCallback)iSenderID;
		if (callback != null)
		{
			callback(false, iErrorMessage);
		}
	}

	/// <summary>
	/// Facebook sign-in goes through FacebookModel, a stand-in that is never signed in, so there
	/// is no Facebook account to log in with and the attempt fails through iCallback.
	/// </summary>
	public void LoginWithFacebook(AccountCallback iCallback)
	{
		Debug.Log("AccountController.LoginWithFacebook: not signed in to Facebook");
		iCallback(false, FACEBOOK_NOT_SIGNED_IN);
	}

	/// <summary>
	/// Linking needs a Facebook sign-in, which FacebookModel never has, so it fails through
	/// iCallback.
	/// </summary>
	public void LinkWithFacebook(AccountCallback iCallback)
	{
		Debug.Log("AccountController.LinkWithFacebook: not signed in to Facebook");
		iCallback(false, FACEBOOK_NOT_SIGNED_IN);
	}

	/// <summary>
	/// Unlinking would give the account the password iPassword in place of Facebook; without a
	/// Facebook sign-in no account is ever linked, so there is nothing to unlink and it fails
	/// through iCallback.
	/// </summary>
	public void UnlinkFacebook(string iPassword, AccountCallback iCallback)
	{
		Debug.Log("AccountController.UnlinkFacebook: the account is not linked to Facebook");
		iCallback(false, FACEBOOK_NOT_SIGNED_IN);
	}

	/// <summary>
	/// The server accepted the name and password: the account's token replaces the old one and
	/// the login panel closes. A game already synced with another account starts again to load
	/// this one; otherwise the loading model's sync, which waits for a token, goes ahead.
	/// </summary>
	public static void LoginUserAccountSuccessfulHandler(Dictionary<string, object> iResult, object iSenderID)
	{
		instance.SetAccount(iResult);

		UserLoginPanelScript userLoginPanelScript = Object.FindObjectOfType(typeof(UserLoginPanelScript)) as UserLoginPanelScript;
		if (userLoginPanelScript != null)
		{
			userLoginPanelScript.Destroy();
		}

		if (PlayerModel.instance.playerSynced)
		{
			SaveModel.instance.SaveGame();
			LoadingModel.instance.ResetGame();
		}
		else
		{
			PlayerModel.instance.SaveGameAfterSynced();
		}
	}

	/// <summary>
	/// Shows why the login failed: the server's message, or the invalid password text when there
	/// is none (as for a password too short to send).
	/// </summary>
	public static void LoginUserAccountFailedHandler(string iErrorCode, string iErrorMessage, Dictionary<string, object> iResult, object iSenderID)
	{
		if (GameModel.isTestMode)
		{
			Debug.Log("Login failed: " + iErrorCode + ": " + iErrorMessage);
		}
		string description = iErrorMessage;
		if (description == null || description.Length == 0)
		{
			description = "INVALID_PASSWORD";
		}
		PanelModel.instance.CreateAlertPanel(null, null, "LOGIN_FAILED", description);
	}

	/// <summary>
	/// Takes the login name and token of the account the server answered with. The login name is
	/// lowered, and it stands as the display name until the sync brings the real one.
	/// </summary>
	private void SetAccount(Dictionary<string, object> iResult)
	{
		string loginName = ServerController.GetStringFromResponseData("login_name", iResult);
		string authToken = ServerController.GetStringFromResponseData("auth_token", iResult);

		PlayerModel.instance.SetLoginName(loginName.ToLower());
		PlayerModel.instance.SetDisplayName(loginName);
		PlayerModel.instance.SetAuthToken(authToken);

		if (accountInfoUpdatedDelegate != null)
		{
			accountInfoUpdatedDelegate(null);
		}
	}

	/// <summary>
	/// Shared answers to account requests made by panels.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// Answer to the temporary account made from the starting character panel. On failure the
		/// player is told, and the panel comes back so the hero can be confirmed again.
		/// </summary>
		public static void CreateTempAccountHandler(bool iSuccess, string iErrorMessage)
		{
			if (!iSuccess)
			{
				AlertPanelScript alertPanelScript = PanelModel.instance.CreateAlertPanel(new AlertPanelScript.YesButtonDelegate(RetryTempAccountHandler), null, "ERROR", "UNABLE_TO_CREATE_ACCOUNT");
				// Yes is the only way on, so the player is not left without a hero to pick; its
				// handler closes the alert itself.
				alertPanelScript.MakePanelNotClosable();
				alertPanelScript.pressButtonDestroyPanel = false;
			}
		}

		private static void RetryTempAccountHandler(PanelScript iPanelScript)
		{
			iPanelScript.Destroy();
			PanelModel.instance.CreatePanel(Resources.Load("Prefabs/StartingCharacterPanel") as GameObject);
		}
	}
}
