// Stand-in for the game's wrapper of the Everyplay video recording service (EveryplayController): there is no recorder here, so nothing is recorded and there is no recording to show; each call only logs.
using UnityEngine;

public static class EveryplayController
{
	/// <summary>
	/// Stays false: a recording never starts without the service.
	/// </summary>
	public static bool IsRecording { get { return false; } }

	/// <summary>
	/// The device has no Everyplay recorder, so the replay settings are not offered.
	/// </summary>
	public static bool CanDoEveryPlay()
	{
		return false;
	}

	public static void StartRecording()
	{
		Debug.Log("EveryplayController.StartRecording: no recorder here, the race is not recorded");
	}

	public static void StopRecording()
	{
		Debug.Log("EveryplayController.StopRecording: nothing was recording");
	}

	public static void ShowLastRecording()
	{
		Debug.Log("EveryplayController.ShowLastRecording: no recording to show");
	}
}
