/*
 * Runs the avatar picker, used both to change the avatar and as the last step of account creation.
 * The static tempAvatarID holds the choice: 0 means the Facebook profile picture and n means
 * avatars[n - 1]. The avatar and Facebook handlers set it, and Yes sends it to the server. In
 * account-creation mode, Yes registers the account with the username, password and email the
 * earlier panels left in their static fields. Otherwise it only updates the avatar.
 */
using UnityEngine;

public class ChangeAvatarPanelScript  : AlertPanelScript {
	public tk2dButton skipButton;
		public SpriteText skipButtonText;
		public tk2dButton backButton;
		public SpriteText backButtonText;
	bool isAccountCreationPanel = false;
	public tk2dButton[] avatars;
	public GameObject selectionSprite;

	public tk2dButton fbButton;
	public GameObject fbSprite;
	
	/// <summary>
	/// Static, so it outlives the panel and is shared with the server callbacks. Start resets it to
	/// the player's saved avatar.
	/// </summary>
	public static int tempAvatarID;

	// localization stuff
	string panelTitle		= "CHOOSE_AVATAR";
	string panelDescription = "CHOOSE_AVATAR_NEW";
	string panelYesButtonText 	= "CONFIRM";
	string panelNoButtonText 	= "CANCEL";
	string panelSkipButtonText 	= "SKIP";
	string panelBackButtonText 	= "BACK";

	protected override void Start ()
	{
				base.Start ();
				this.UpdatePanel ();
		
				this.skipButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.SkipButtonHandler);
				this.backButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.BackButtonHandler);
		
				this.fbButton.ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.FBButtonHandler);
				this.fbButton.viewCamera = HUD.instance.hudCamera;
		
				for (int ii = 0; ii < this.avatars.Length; ++ii) {
						if (this.avatars [ii] != null) {
								this.avatars [ii].ButtonPressedEvent += new tk2dButton.ButtonHandlerDelegate (this.AvatarButtonHandler);
								this.avatars [ii].viewCamera = HUD.instance.hudCamera;
						}
				}
		
				// The Facebook choice shows the profile picture loaded in FacebookModel as its
				// texture.
				this.fbSprite.renderer.material.mainTexture = FacebookModel.instance.profilePicture;
		
				tempAvatarID = PlayerModel.instance.avatarID;
				// The selection marker starts on the saved choice. The Facebook entry is hidden
				// only when a regular avatar is saved and the account is not linked to Facebook.
				// With a saved value of 0 it stays visible, and a negative value leaves the marker
				// where it is.
				if (tempAvatarID == 0) {
						this.selectionSprite.transform.position = this.fbSprite.transform.position;
				} else if (tempAvatarID > 0) {
						this.selectionSprite.transform.position = this.avatars [tempAvatarID - 1].transform.position;
                        // don't show facebook item if not connected
                        if (!FacebookModel.instance.isLinkedToFacebook) {
							    this.fbButton.gameObject.SetActive(false);
							    this.fbSprite.gameObject.SetActive(false);
                        }
						
				}
		}
		
		
		/// <summary>
		/// Turns the panel into the final step of account creation. It hides the small close and
		/// skip buttons, shows the back button, and switches the title, description and confirm
		/// keys.
		/// </summary>
		public void SetAccountCreationMode()
		{
				this.panelTitle = "ACCOUNT_CREATION";
				this.panelDescription = "CHOOSE_AVATAR";
				this.panelYesButtonText = "FINISH";
		
				this.smallCloseButton.gameObject.SetActive (false);
				this.backButton.gameObject.SetActive (true);
				this.skipButton.gameObject.SetActive (false);
				this.isAccountCreationPanel = true;
		}
		
		protected void AvatarButtonHandler (tk2dButton iButton)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
		
				for (int ii = 0; ii < this.avatars.Length; ++ii) {
						if (this.avatars [ii] == iButton) {
								this.selectionSprite.transform.position = iButton.transform.position;
				
								// Avatars are numbered from 1, so avatars[0] is stored as 1,
								// leaving 0 for the Facebook picture.
								ChangeAvatarPanelScript.tempAvatarID = ii + 1;
				
								break;
						}
				}
		}
		
		protected void FBButtonHandler (tk2dButton iButton)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
		
				this.selectionSprite.transform.position = iButton.transform.position;
		
				ChangeAvatarPanelScript.tempAvatarID = 0;
		}
		
		public void UpdatePanel ()
		{
				LocalizationModel localizationModel = LocalizationModel.instance;
		
				// titile
				localizationModel.SetFont (title, LocalizationModel.GHFont.BayformanceShadow);
				title.Text = localizationModel.GetLocalizedString (panelTitle);
		
				localizationModel.SetFontAvatarChangeText (description, LocalizationModel.GHFont.ConsolasBlue);
				description.Text = localizationModel.GetLocalizedString (panelDescription);
		
				localizationModel.SetFontConfirmButton (yesButtonText, LocalizationModel.GHFont.Consolas);
				yesButtonText.Text = localizationModel.GetLocalizedString (panelYesButtonText);
		
				localizationModel.SetFont (noButtonText, LocalizationModel.GHFont.Consolas);
				noButtonText.Text = localizationModel.GetLocalizedString (panelNoButtonText);
		
				localizationModel.SetFont (skipButtonText, LocalizationModel.GHFont.ConsolasBlue);
				this.skipButtonText.Text = localizationModel.GetLocalizedString (panelSkipButtonText);
		
				localizationModel.SetFontPasswordBack (backButtonText, LocalizationModel.GHFont.ConsolasBlue);
				this.backButtonText.Text = localizationModel.GetLocalizedString(panelBackButtonText);
		}
		
		protected override void YesButtonHandler (tk2dButton iButton)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
		
				// The Yes button stays disabled while the request is pending, so it cannot be sent
				// twice. Each failure handler turns it back on, and each success handler closes
				// the panel.
				this.yesButton.enabled = false;

				if (this.isAccountCreationPanel) {
						string username = ChangeUsernamePanelScript.tempUsername;
						string password = ChangePasswordPanelScript.tempPassword;
						string email = ChangeEmailPanelScript.tempEmail;

						ServerController.instance.RegisterUserAccount(0.0f, password, email, username, tempAvatarID, new ServerController.ConnectionSuccessfulDelegate(RegisterUserSuccessHandler), new ServerController.ConnectionFailedDelegate(RegisterUserFailedHandler), null);
				} else {
						ServerController.instance.UpdateAvatar(tempAvatarID, new ServerController.ConnectionSuccessfulDelegate(UpdateAvatarSuccessfulHandler), new ServerController.ConnectionFailedDelegate(UpdateAvatarFailedHandler), null);
				}
				
		}
		
		/// <summary>
		/// The player's avatar is changed only after the server accepts it. Listeners on
		/// accountInfoUpdatedDelegate are then notified, with a null argument.
		/// </summary>
		protected void UpdateAvatarSuccessfulHandler(System.Collections.Generic.Dictionary<string, object> iResult, object iSenderID)
		{
			PlayerModel.instance.SetAvatarID(tempAvatarID);
			this.HideAndDestroyPanel ();

			if(AccountController.accountInfoUpdatedDelegate != null)
			{
				AccountController.accountInfoUpdatedDelegate(null);
			}
		}
		
		protected void UpdateAvatarFailedHandler(string iErrorCode, string iErrorMessage, System.Collections.Generic.Dictionary<string, object> iResult, object iSenderID)
		{
			PanelModel.instance.CreateAlertPanel(null, null, "ERROR", "UNABLE_TO_CHANGE_AVATAR");

			this.yesButton.enabled = true;
		}
		
		/// <summary>
		/// Registration succeeded, so the forced account creation is cleared, the game is saved,
		/// and the "player" model is synced. The username, password and email left by the earlier
		/// panels are then emptied.
		/// </summary>
		protected void RegisterUserSuccessHandler(System.Collections.Generic.Dictionary<string, object> iResult, object iSenderID)
		{
				PlayerModel.instance.forceAccountCreation = false;

				PlayerModel.instance.SaveGameAfterSynced();
		
				LoadingModel.instance.SyncModel(new string[] {"player"});

				ChangeUsernamePanelScript.tempUsername = string.Empty;

				ChangePasswordPanelScript.tempPassword = string.Empty;

				ChangeEmailPanelScript.tempEmail = string.Empty;

				this.HideAndDestroyPanel ();
				AnalyticsModel.instance.LogAccountRegistered(false);

				PlayerModel.instance.SetIAPSaleTimeToNow(true);
		}
		
		protected void RegisterUserFailedHandler(string iErrorCode, string iErrorMessage, System.Collections.Generic.Dictionary<string, object> iResult, object iSenderID)
		{
				PanelModel.instance.CreateAlertPanel (null, null, "ERROR", "UNABLE_TO_CREATE_ACCOUNT");

				this.yesButton.enabled = true;
		}
		
		protected void SkipButtonHandler (tk2dButton iButton)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
		
				HideAndDestroyPanel ();
		}
		/// <summary>
		/// Closes this panel and reopens the account creation panel, passing 4.
		/// </summary>
		protected void BackButtonHandler (tk2dButton iButton)
		{
				SoundController.instance.PlaySound (SoundEnum.TapButton1);
				HideAndDestroyPanel ();
				PanelModel.instance.CreateAccountCreatePanel (4);
		}
	
		/// <summary>
		/// Runs the base language update first, then redoes this panel's fonts and texts, including
		/// the skip and back buttons.
		/// </summary>
		protected override void UpdateLanguage ()
		{
				base.UpdateLanguage ();
		
				this.UpdatePanel ();
		}
}
