using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Short messages over the screen ("Academy upgraded to Lv.3!", "The building is busy..."). Each
/// shows as a text under this object for a few seconds; a new one goes at the bottom and pushes
/// the ones still showing up a line.
/// </summary>
public class NotificationModel : MonoBehaviour
{
	public static NotificationModel instance;

	private const float SHOW_TIME = 3f;
	private const float LINE_HEIGHT = 1.2f;

	private List<GameObject> notifications = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows the text, an error in red. With iPlaySound the notification's own sound plays (callers
	/// that play a sound of their own leave it off).
	/// </summary>
	public void ShowText(string iText, NotificationType iType, bool iPlaySound = false)
	{
		notifications.RemoveAll(delegate(GameObject go) { return go == null; });
		foreach (GameObject shown in notifications)
		{
			shown.transform.localPosition += new Vector3(0f, LINE_HEIGHT, 0f);
		}

		GameObject notificationGO = new GameObject("Notification");
		notificationGO.transform.parent = transform;
		notificationGO.transform.localPosition = Vector3.zero;

		SpriteText text = notificationGO.AddComponent<SpriteText>();
		LocalizationModel.instance.SetFont(text, iType == NotificationType.Error ? LocalizationModel.GHFont.BayformanceRed : LocalizationModel.GHFont.BayformanceShadow);
		text.Text = iText;

		notifications.Add(notificationGO);
		Destroy(notificationGO, SHOW_TIME);

		if (iPlaySound)
		{
			SoundController.instance.PlaySound(iType == NotificationType.Error ? SoundEnum.Hit2 : SoundEnum.BuildingUpgrade);
		}
	}
}
