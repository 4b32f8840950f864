/*
 * Draws a race minimap: each racer gets an avatar sprite on a bar, and the local player's rank is
 * shown as a sprite. ShowPositionIndicator clears old state and schedules InitPositionIndicator
 * one second later. Init builds the avatars and starts UpdatePositions, which repeats every
 * minimapUpdateRate seconds until ResetPositionIndicator cancels it. The characters and avatars
 * lists are parallel by index, and the emoticon and rotation methods depend on that.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionIndicatorScript : MonoBehaviour {
	
	public Transform barStartPosition;
	public Transform barEndPosition;
	public GameObject indicatorPrefab;
	public tk2dSprite indicatorPosition;

	private float barLength;
	private float raceStartX;
	private float raceEndX;
	private float raceLength;
	private Transform localPlayerTransform;
	/// <summary>
	/// Rank of the local player, starting at 1; the rank sprite is changed only when this value
	/// changes.
	/// </summary>
	private int currentPlayerPosition = 1;
	private GameObject localAvatar;
	private float localAvatarSize = 1.14f;
	private float avatarOffset = 0.5f;
	private bool localAvatarAlwaysOnTop = true;
	private float minimapUpdateRate = 0.2f;
	private List<GameObject> avatars = new List<GameObject>();
	private List<GameObject> characters = new List<GameObject>();
	private Dictionary<GameObject, GameObject> emoticons = new Dictionary<GameObject, GameObject>();
	
	public void ShowPositionIndicator() {
		this.ResetPositionIndicator();
		//NOTE: The function must be called with a delay because time is required to set 
		//		the avatars correctly at login. The delay is 1 second.
		Invoke("InitPositionIndicator", 1);
	}
	
	public void HidePositionIndicator() {
		this.ResetPositionIndicator();
	}

	public void InitPositionIndicator() {
		//NOTE: InitPositionIndicator is usually called at the start of the race.
		if (StageController.instance.currentStage == null)
			return;
		
		raceStartX = StageController.instance.currentStage.startPosition.position.x;
		raceEndX = StageController.instance.currentStage.finishLinePosition.position.x;
		raceLength = raceEndX - raceStartX;
		
		// A start and finish at the same x would divide by zero in UpdatePositions, so the length
		// falls back to 1.
		if (raceLength == 0)
			raceLength = 1;
		
		barLength = barEndPosition.localPosition.x - barStartPosition.localPosition.x;
		localPlayerTransform = RaceController.instance.localPlayerDirector.transform;
		
		// Null entries are skipped before anything is added, so characters[i] and avatars[i]
		// always describe the same racer.
		for (int i=0; i<RaceController.instance.characterList.Count; i++) {
			if (RaceController.instance.characterList[i] == null)
				continue;

			CharacterDirector player = RaceController.instance.characterList[i].characterDirector;
			this.characters.Add(player.gameObject);
			
			GameObject avatar = Instantiate(indicatorPrefab, this.transform.position + Vector3.back, Quaternion.identity) as GameObject;
			avatar.transform.parent = this.transform;
			
			Vector3 position = avatar.transform.localPosition;
			position.y=-0.577f;
			avatar.transform.localPosition = position;
			
			avatar.layer = this.gameObject.layer;
			avatar.GetComponent<tk2dSprite>().SetSprite(player.characterCustomization.ToString());
			this.avatars.Add(avatar);
			
			if (player.isMyCharacter) {
				this.localAvatar = avatar;
				this.localAvatar.transform.localScale *= localAvatarSize;
			}
		}
		
		GHTool.MoveIn(gameObject);
		
		// Starts at once and then runs every 0.2 seconds; the CancelInvoke in
		// ResetPositionIndicator stops it.
		InvokeRepeating("UpdatePositions", 0, minimapUpdateRate);
	}
	
	/// <summary>
	/// Also cancels a pending delayed InitPositionIndicator. Emoticon entries are only forgotten
	/// here, not destroyed.
	/// </summary>
	public void ResetPositionIndicator() {
		for (int i=0; i<avatars.Count; i++) {
			if (avatars[i]!=null)
				Destroy(avatars[i]);
		}
		avatars = new List<GameObject>();
		characters = new List<GameObject>();
		GHTool.StopAnimation(gameObject);
		transform.position = GHTool.GetBakedPosition(gameObject, false);
		emoticons.Clear();
		CancelInvoke();
	}

	private void UpdatePositions() {
		int position = 1;
		
		List<GameObject> sortedAvatars = new List<GameObject>();
		
		for (int i=0; i<avatars.Count; i++) {
			if (characters[i] == null) {
				Destroy(avatars[i]);
				continue;
			}
			
			//Calculate player position rate
			float positionRate = (characters[i].transform.position.x - this.raceStartX) / this.raceLength;
			//Apply player position rate to minimap
			Vector3 playerPosition = avatars[i].transform.localPosition;
			playerPosition.x = barStartPosition.localPosition.x + barLength * positionRate;
			avatars[i].transform.localPosition = playerPosition;
			
			// Rank is 1 plus the number of racers strictly ahead of the local player, so a tie
			// does not lower the rank.
			if (characters[i].transform.position.x > localPlayerTransform.position.x)
				position++;
			
			// Insertion sort by bar x, front to back. Ties go after avatars already placed, so
			// sortedAvatars[0] is the leader.
			int index = 0;
			for (int j=0; j<sortedAvatars.Count; j++) {
				if (sortedAvatars[j].transform.localPosition.x >= avatars[i].transform.localPosition.x)
					index++;
			}
			sortedAvatars.Insert(index, avatars[i]);
		}

		//Make sure the avatars do not overlap
		for (int i=1; i<sortedAvatars.Count; i++) {
			Vector3 tempPosition = sortedAvatars[i].transform.localPosition;
			tempPosition.z = sortedAvatars[0].transform.localPosition.z + i*0.001f;
			if (localAvatarAlwaysOnTop && sortedAvatars[i] == localAvatar)
				tempPosition.z = sortedAvatars[0].transform.localPosition.z - 0.001f;
			
			if (sortedAvatars[i].transform.localPosition.x + avatarOffset > sortedAvatars[i-1].transform.localPosition.x)
				tempPosition.x = sortedAvatars[i-1].transform.localPosition.x - avatarOffset;
			
			sortedAvatars[i].transform.localPosition = tempPosition;
		}

		//Update position indicator
		if (position != this.currentPlayerPosition) {
			this.currentPlayerPosition = position;
			// Sprite names follow the rank, for example "pos3".
			indicatorPosition.SetSprite("pos"+this.currentPlayerPosition);
		}
	}
	
	public void ShowEmoticon(GameObject character, Emoticon emoticon) {
		GameObject emoticonGameObject = EmoticonModel.instance.CreateEmoticon(emoticon);
		if (emoticonGameObject != null) {
			EmoticonScript emoticonScript = emoticonGameObject.GetComponent<EmoticonScript>();
						
			// If the character is not tracked, nothing is stored or followed, but the animation
			// still plays.
			for (int i=0; i<this.characters.Count; i++) {
				if (character == this.characters[i]) {
					this.SetEmoticon(character, emoticonGameObject);
					emoticonScript.SetIndicatorToFollow(this.avatars[i]);
					break;
				}
			}
			
			emoticonScript.PlayAnimation();
		}
	}
	
	public void HideEmoticon(GameObject character) {
		this.SetEmoticon(character, null);
	}
	
	private void SetEmoticon(GameObject character, GameObject emoticon) {
		if (!this.characters.Contains(character))
			return;
		
		// A stored null, such as one left by HideEmoticon, is replaced without calling Destroy.
		if (this.emoticons.ContainsKey(character)) {
			GameObject tempEmoticon = this.emoticons[character];
			if (!object.Equals(tempEmoticon, null))
				Destroy(tempEmoticon);
			
			this.emoticons[character] = emoticon;
		}
		else {
			this.emoticons.Add(character, emoticon);
		}
	}
	
	public void RotateAvatar(GameObject character) {
		for (int i=0; i<characters.Count; i++) {
			if (character == this.characters[i]) {
				// Any running animation is stopped first. Then it turns the avatar to 180 degrees
				// about the back axis over 0.5 seconds and back to zero.
				GHTool.StopAnimation(avatars[i]);
				GHTool.Rotate(avatars[i], Vector3.zero, Vector3.back*180, 0.5f);
				GHTool.Rotate(avatars[i], Vector3.back*180, Vector3.zero, 0.5f, 0.5f);
				break;
			}
		}
		
	}
}
