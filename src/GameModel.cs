using UnityEngine;
using System;

/// <summary>
/// The build's settings (test mode, version, store, servers) and the game clock. It sits on the
/// "GameModel" object of the play scene; LoadingModel looks that object up to tell whether the
/// game started from the loading scene.
/// </summary>
public class GameModel : MonoBehaviour
{
	public static GameModel instance;

	// Test mode prints debug logs and shows the test buttons.
	public static bool isTestMode = false;
	// In test mode, a new adventure opens the character selection instead of the intro.
	public static bool skipIntroInTestMode = true;
	public static bool isBetaBuild = false;
	public static bool isAmazonAppStore = false;
	public static bool useProductionServers = true;

	public static string appVersion = "1.0.0";

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// The play scene is up: the loading model's waits on it can go on.
		LoadingModel.SetPlaySceneLoaded();
		if (LoadingModel.instance != null)
		{
			LoadingModel.instance.DoneLoadingGame();
		}
	}

	/// <summary>
	/// The major and minor parts of appVersion, e.g. "1.0" for "1.0.0": builds that share them
	/// can race together.
	/// </summary>
	public static string GetAppVersionShort()
	{
		string[] parts = appVersion.Split('.');
		if (parts.Length < 2)
		{
			return appVersion;
		}
		return parts[0] + "." + parts[1];
	}

	/// <summary>
	/// An iPad screen is 4:3, in either orientation.
	/// </summary>
	public static bool IsIPad()
	{
		float aspect = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
		return Mathf.Abs(aspect - 4f / 3f) < 0.01f;
	}

	/// <summary>
	/// The game clock: the device's UTC time moved by the offset to the server's time.
	/// </summary>
	public DateTime GetCurrentTime()
	{
		return ServerVarsModel.instance.GetCurrentServerTime();
	}
}
