using UnityEngine;

/// <summary>
/// The HUD of a race: the weapon button, the mount bar and the mount button it fills toward, the
/// position indicator, the pause button, the quick chat over the local racer and the timer that
/// counts down to the end of the race once the first racer is in. A tap on the screen jumps.
/// </summary>
public class RaceHUD : MonoBehaviour
{
	public static RaceHUD instance;

	public WeaponButton weaponButton;
	public MountButtonScript MountButton;
	public MountBarScript mountBar;
	public PositionIndicatorScript PositionIndicator;
	public PauseButton pauseButton;
	public PlayerQuickChat playerQuickChat;
	public EndRaceTimer endRaceTimer;

	private bool isMountButtonIn;

	/// <summary>
	/// The seconds left before the racers still running are put over the finish line; shown
	/// only while there are some.
	/// </summary>
	public class EndRaceTimer : MonoBehaviour
	{
		public SpriteText timerText;

		public void SetTime(int iSeconds)
		{
			if (iSeconds <= 0)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			timerText.Text = iSeconds.ToString();
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		HideRaceHUD();
		TouchModel.instance.touchBeginEvent += TouchBeginHandler;
	}

	/// <summary>
	/// A touch on the race's screen is the local racer's jump (in the countdown, its try at the
	/// start boost).
	/// </summary>
	private void TouchBeginHandler(int iTouchID, Vector3 iPosition)
	{
		if (RaceController.instance.localPlayerDirector != null)
		{
			RaceController.instance.localPlayerDirector.Jump();
		}
	}

	/// <summary>
	/// Brings the HUD in for a race whose racers are loaded. The mount button stays out until
	/// the local racer has the stars to use its mount.
	/// </summary>
	public void ShowRaceHUD()
	{
		weaponButton.MoveWeaponButtonIn();
		weaponButton.SetWeaponIcon(WeaponID.None, true);
		mountBar.MoveMountBarIn();
		isMountButtonIn = false;
		MountButton.MoveMountButtonOut();
		PositionIndicator.ShowPositionIndicator();
		pauseButton.MoveButtonIn();
		endRaceTimer.SetTime(0);
		playerQuickChat.InitEmoticons();
		playerQuickChat.SetCharacterToFollow(RaceController.instance.localPlayerDirector);
	}

	public void HideRaceHUD()
	{
		weaponButton.MoveWeaponButtonOut();
		mountBar.MoveMountBarOut();
		isMountButtonIn = false;
		MountButton.MoveMountButtonOut();
		PositionIndicator.HidePositionIndicator();
		pauseButton.MoveButtonOut();
		endRaceTimer.SetTime(0);
		playerQuickChat.HideIcons();
		playerQuickChat.SetCharacterToFollow(null);
	}

	/// <summary>
	/// In when the local racer has enough stars for its mount, out when it gets on it. Only a
	/// change moves the button, so each star past the mount's cost does not fly it in again.
	/// </summary>
	public void MoveMountButton(bool iIn)
	{
		if (iIn == isMountButtonIn)
		{
			return;
		}
		isMountButtonIn = iIn;
		if (iIn)
		{
			MountButton.MoveMountButtonIn();
		}
		else
		{
			MountButton.MoveMountButtonOut();
		}
	}
}
