using UnityEngine;

/// <summary>
/// The marker a thief stage carries above its level button. Tapping it opens that stage's thief
/// panel, as tapping the stage does.
/// </summary>
public class ThiefMarker : MonoBehaviour
{
	public tk2dButton markerButton;
	
	private int levelID;
	private Vector3 buttonDownPos;
	private static float MIN_GAP = 0.4f;
	
	void Start()
	{
		markerButton.viewCamera = Camera.main;
		markerButton.ButtonDownEvent += ButtonDownHandler;
		markerButton.ButtonPressedEvent += ButtonPressedHandler;
	}
	
	public void Initialize(int iLevelID)
	{
		levelID = iLevelID;
	}
	
	void ButtonDownHandler(tk2dButton sender)
	{
		buttonDownPos = Camera.main.transform.position;
	}
	
	void ButtonPressedHandler(tk2dButton sender)
	{
		// A drag of the map is not a tap, as on the level button.
		Vector3 dist = Camera.main.transform.position - buttonDownPos;
		if (Mathf.Abs(dist.x) > MIN_GAP || Mathf.Abs(dist.y) > MIN_GAP)
		{
			return;
		}
		
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Map.instance.mapButtons[levelID].ShowPanel();
	}
}
