using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fans out overlapping friend markers in front of the camera so one can be tapped, then restores
/// them when the exit button is pressed.
/// </summary>
public class FriendIconSelector : MonoBehaviour 
{
	public static FriendIconSelector instance
	{
		get;
		private set;
	}
	
	public tk2dButton			exitButton;
	
	private static Vector3				lastCameraPosition;
	/// <summary>
	/// Time of the last fan-out; SelectFriend ignores taps for selectDelay seconds after it so the
	/// same tap cannot also open an info panel.
	/// </summary>
	private static float				lastSelectedTime;
	
	
	private static bool					isSelecting = false;
	private static List<RevertIcon>		allIconList = new List<RevertIcon>();
	
	private static float animationTime = 0.2f;
	private static float iconSpacing = 4f;
	private static float iconProximity = 2f;
	/// <summary>
	/// Compared against sqrMagnitude, so the camera may move up to 1 unit (the square root of 1)
	/// between press and release before the exit tap is ignored.
	/// </summary>
	private static float screenMovementThreshold = 1f;
	private static float selectDelay = 0.2f;

	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// set exit button back event
		exitButton.viewCamera = Camera.main;
		exitButton.ButtonPressedEvent += ExitButtonPressedHandler;
		exitButton.ButtonDownEvent += ButtonDownHandler;
		
		GameController.gameStateChangedDelegate += GameStateChangedHandler;
	}

	void OnDestroy()
	{
		GameController.gameStateChangedDelegate -= GameStateChangedHandler;
	}

	void GameStateChangedHandler(GameState state)
	{
		// Leaving the map while markers are fanned out restores them; the null sender is never
		// read.
		if (isSelecting && state != GameState.Map)
		{
			lastCameraPosition = Camera.main.transform.position;
			ExitButtonPressedHandler(null);
		}
	}
	
	public static void SelectFriend(FriendIconScript friendIcon)
	{
		// if friend icon doesn't exist or the select button
		// hasn't waited a certain amount of time since the 
		// last tap, quit the function
		if (friendIcon == null || lastSelectedTime + selectDelay > Time.time)
		{
			return;
		}

		// While fanned out, a tap picks that marker directly instead of regrouping.
		if (isSelecting)
		{
			PanelModel.instance.CreatePlayerInfoPanel(friendIcon.friendInfo.playerID);
			return;
		}
		
		List<FriendIconScript> iconList = new List<FriendIconScript>();
		// Replaced on every new selection, so only the markers from the latest fan-out are
		// restored on exit.
		allIconList = new List<RevertIcon>();
		
		// Below level 1500 markers snap to shared map positions, so overlaps come from the
		// position lookup; at higher levels they are found by a physics overlap instead.
		if (friendIcon.friendInfo.playerLevel < 1500)
		{
			// Get all the icons that are overlapping this one
			Vector3 iconPos = Map.instance.GetIconPositionFromPoints(friendIcon.friendInfo.playerLevel, 
																friendIcon.friendInfo.rank);

			if (Map.instance.allFriendIconPositions.ContainsKey(iconPos))
			{
				iconList.AddRange(Map.instance.allFriendIconPositions[iconPos]);
			}
			else
			{
				iconList.Add(friendIcon);
			}
		}
		else
		{
			// level >= 1500, find all nearby icons with a physics overlap
			// check and move them to selection
			Collider[] colliderList = Physics.OverlapSphere(friendIcon.transform.position, iconProximity);
			
			for (int i=0; i < colliderList.Length; i++)
			{
				if (colliderList[i].name.Contains("FriendIconPrefab"))
				{
					iconList.Add(colliderList[i].GetComponent<FriendIconScript>());
				}
			}
		}
		
		// A lone marker needs no fan-out and goes straight to its info panel.
		if (iconList.Count > 1)
		{
			// instantiate prefab and attach it to the main camera
			if (instance == null)
			{
				GameObject selector = Resources.Load("Prefabs/FriendIconSelector") as GameObject;
				if (selector != null)
				{
					GameObject.Instantiate(selector,
				                                 Camera.main.transform.position,
				                                 Quaternion.identity);
				}
			}
	
			// Assumes instance was set by Awake, on this object or on the one just instantiated.
			instance.transform.parent = Camera.main.transform;
			instance.transform.localPosition = Vector3.zero;
			
			// set position of friend icon
			Vector3 iconPos = friendIcon.transform.localPosition;
			// Slightly nearer the camera than the selector so the fanned markers draw and hit-test
			// over it.
			iconPos.z = instance.transform.position.z - 0.1f;
			
			// move each friend icon into position
			for (int i=0; i < iconList.Count; i++)
			{
				// Snapshot is taken before any change, so Revert restores the pre-selection state.
				allIconList.Add(new RevertIcon(iconList[i]));
				
				// reset position, name visibility, collider visibility
				Vector3 pos = iconList[i].transform.position;
				pos.z = instance.transform.position.z - 0.1f;
				iconList[i].transform.position = pos;
				
				iconList[i].gameObject.SetActive(true);
				iconList[i].collider.enabled = true;
				iconList[i].SetNameVisible(true);

				// Markers sit in a row spaced 4 units apart from the tapped one: index 2 lands 8
				// units to its right.
				GHTool.MoveTo(iconList[i].gameObject, iconPos + Vector3.right * i * iconSpacing, animationTime);
			}
			
			isSelecting = true;
			lastSelectedTime = Time.time;
		}
		else
		{
			// open up a player info panel
			PanelModel.instance.CreatePlayerInfoPanel(friendIcon.friendInfo.playerID);
		}
	}
	
	private void ExitButtonPressedHandler(tk2dButton sender)
	{
		// check if the camera moved, return if it did
		if ((Camera.main.transform.position - lastCameraPosition).sqrMagnitude > screenMovementThreshold)
		{
			return;
		}
		
		for (int i=0; i < allIconList.Count; i++)
		{
			allIconList[i].Revert();
		}
		
		transform.parent = null;
		transform.position = GHConst.POSITION_OFF_SCREEN;
		isSelecting = false;
	}
	
	private void ButtonDownHandler(tk2dButton sender)
	{
		lastCameraPosition = Camera.main.transform.position;
	}
	
	class RevertIcon
	{
		FriendIconScript icon;
		Vector3 position;
		bool isActive;
		bool nameVisible;
		
		public RevertIcon(FriendIconScript friend)
		{
			icon = friend;
			position = friend.transform.localPosition;
			isActive = friend.gameObject.activeSelf;
			nameVisible = friend.nameText.gameObject.activeSelf;
		}
		
		public void Revert()
		{
			// Stops any fan-out move still running so it cannot override the restore.
			GHTool.StopAnimation(icon.gameObject);
			
			if (isActive)
			{
				GHTool.MoveTo(icon.gameObject, position, FriendIconSelector.animationTime);
				icon.SetNameVisible(nameVisible);
				// The collider follows the saved name visibility rather than its own earlier
				// state.
				icon.collider.enabled = nameVisible;
			}
			else
			{
				// Markers that were hidden snap back instantly and stay hidden.
				icon.gameObject.SetActive(false);
				icon.transform.localPosition = position;
			}
		}
	}
}
