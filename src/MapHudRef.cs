using UnityEngine;

/// <summary>
/// Holds the HUD's map button so the town can hook it up; TownManager always takes the button
/// from here.
/// </summary>
public class MapHudRef : MonoBehaviour
{
	public static MapHudRef instance;

	public tk2dButton mapButton;

	void Awake()
	{
		instance = this;
	}
}
