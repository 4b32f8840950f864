/*
 * Shows a four-way quick-chat widget near a followed character and lets a held touch pick one of
 * four emoticons by the direction it is dragged. Start subscribes to TouchModel's begin, move and
 * end events. A touch landing on the BoxCollider claims selectedTouchId and unsubscribes from
 * begin events. Move events enlarge the icon in the drag direction, and release resubscribes,
 * hides the icons and plays the chosen emoticon on the followed character. Either a
 * CharacterDirector or a LobbyCharacter is followed, set through the two setters, and
 * InitEmoticons fills the icons; after an emote, canDoEmoticon stays false until a cooldown timer
 * fires.
 */
using UnityEngine;

public class PlayerQuickChat : MonoBehaviour {
  public GameObject topIcon;
  public GameObject leftIcon;
  public GameObject bottomIcon;
  public GameObject rightIcon;
  /// <summary>
  /// The two setters each clear the other reference, so at most one is non-null; the touch handlers
  /// ignore input while both are null.
  /// </summary>
  private CharacterDirector characterToFollow;
  private LobbyCharacter lobbyCharacterToFollow;
  /// <summary>
  /// HUD-camera world position where the selecting touch began; while a touch is held, Update pins
  /// the widget here instead of tracking the character.
  /// </summary>
  private Vector3 onTouchPosition = Vector3.zero;
  /// <summary>
  /// Minimum drag distance in HUD world units along the dominant axis before a direction counts; a
  /// drag of 1.5 units upward selects nothing.
  /// </summary>
  private float selectIconThreshold = 2.0f;
  private float selectIconScale = 2.0f;
  /// <summary>
  /// Id of the touch currently driving a selection, or -1 when idle; Update and all three touch
  /// handlers branch on it.
  /// </summary>
  private int selectedTouchId = -1;
  /// <summary>
  /// Slots are indexed 0 up, 1 down, 2 left, 3 right, matching both the release branches and the
  /// parenting in InitEmoticons.
  /// </summary>
  private EmoticonScript[] emoticons = new EmoticonScript[4];
  /// <summary>
  /// Cleared after an emote plays and set again by EmoticonCooldown or InitEmoticons.
  /// </summary>
  private bool canDoEmoticon = true;
  /// <summary>
  /// Last direction computed by the move handler; the release handler reads it to choose the slot.
  /// </summary>
  private Direction selectedDirection;
  private BoxCollider collider;

  enum Direction {
    NONE,
    UP,
    LEFT,
    DOWN,
    RIGHT
  };

	// Use this for initialization
	void Start () {
    collider = this.GetComponent<BoxCollider>();
    // subscribe to touch events
    TouchModel.instance.touchBeginEvent += PlayerTouchHandler;
    TouchModel.instance.touchMoveEvent += PlayerHoldTouchHandler;
    TouchModel.instance.touchEndEvent += PlayerReleasedTouchHandler;
    // Hiding at start also re-enables the followed director's pointer if one is already set.
    HideIcons();
	}

  /// <summary>
  /// Each frame while idle, projects the followed CharacterDirector from the main camera's screen
  /// space into the HUD camera's world space and lifts it 1.5 units so the widget sits above the
  /// character. Lobby characters are not tracked here; their position is set by
  /// SetLobbyCharacterToFollow and on release.
  /// </summary>
  void Update() {
    if (characterToFollow != null && selectedTouchId < 0) {
      Vector3 position = Camera.main.WorldToScreenPoint(characterToFollow.gameObject.transform.position);
      Vector3 guipPosition = HUD.instance.hudCamera.ScreenToWorldPoint(position);
      guipPosition.y += 1.5f;
      gameObject.transform.position = guipPosition;
    } else if (selectedTouchId >= 0) {
      gameObject.transform.position = onTouchPosition;
    }
  }

  private void PlayerTouchHandler(int touchId, Vector3 position) {
    // A dead followed character takes no new selections; a second touch is also refused while one
    // is held.
    if (characterToFollow != null && characterToFollow.characterState.characterLife == CharacterLife.Dead) {
      return;
    }
    if (selectedTouchId >= 0 || (characterToFollow == null && lobbyCharacterToFollow == null)) {
      return;
    }
    float left = transform.position.x - collider.size.x / 2.0f;
    float right = transform.position.x + collider.size.x / 2.0f;
    float up = transform.position.y + collider.size.y / 2.0f;
    float down = transform.position.y - collider.size.y / 2.0f;
    // The incoming position argument is replaced by TouchModel's HUD-camera world position and
    // stored even if the collider is missed; it only matters once a selection starts.
    position = TouchModel.instance.GetWorldPosition(touchId, HUD.instance.hudCamera);
    onTouchPosition = position;
    if (TouchModel.instance.IsColliderTouched(touchId, collider, HUD.instance.hudCamera)) {
      // Unsubscribing from begin events keeps a second finger from starting another selection
      // until the release handler resubscribes.
      TouchModel.instance.touchBeginEvent -= PlayerTouchHandler;
      selectedTouchId = touchId;
      selectedDirection = Direction.NONE;
      // Icons appear after 0.1 seconds, so a tap released sooner is cancelled by CancelInvoke and
      // nothing shows.
      Invoke("ShowIcons", 0.1f);
    }
  }

  private void PlayerHoldTouchHandler(int touchId, Vector3 position) {
    if (selectedTouchId < 0 || touchId != selectedTouchId || (characterToFollow == null && lobbyCharacterToFollow == null)) {
      return;
    }
    // The offset is measured from the widget, which Update pins to onTouchPosition during the
    // hold, so it is effectively the drag from the touch start.
    Vector3 worldPosition = TouchModel.instance.GetWorldPosition(selectedTouchId, HUD.instance.hudCamera);
    Vector3 difference = worldPosition - gameObject.transform.position;
    selectedDirection = Direction.NONE;
    // The larger axis decides, and ties go to the horizontal branch. For example, an offset of (1,
    // 3) is vertical and 3 > 2 gives UP. An offset of (2.5, -2.4) is horizontal and gives RIGHT.
    // An offset of (1, 1.5) stays NONE.
    if (Mathf.Abs(difference.y) > Mathf.Abs(difference.x)) {
      if (difference.y > selectIconThreshold) {
        selectedDirection = Direction.UP;
      }
      if (difference.y < -selectIconThreshold) {
        selectedDirection = Direction.DOWN;
      }
    } else {
      if (difference.x < -selectIconThreshold) {
        selectedDirection = Direction.LEFT;
      }
      if (difference.x > selectIconThreshold) {
        selectedDirection = Direction.RIGHT;
      }
    }
    // Only the selected icon is scaled to selectIconScale and the rest reset to 1, so dragging
    // back toward the centre restores all four.
    if (selectedDirection == Direction.UP) {
      topIcon.transform.localScale = Vector3.one * selectIconScale;
    } else {
      topIcon.transform.localScale = Vector3.one;
    }
    if (selectedDirection == Direction.DOWN) {
      bottomIcon.transform.localScale = Vector3.one * selectIconScale;
    } else {
      bottomIcon.transform.localScale = Vector3.one;
    }
    if (selectedDirection == Direction.LEFT) {
      leftIcon.transform.localScale = Vector3.one * selectIconScale;
    } else {
      leftIcon.transform.localScale = Vector3.one;
    }
    if (selectedDirection == Direction.RIGHT) {
      rightIcon.transform.localScale = Vector3.one * selectIconScale;
    } else {
      rightIcon.transform.localScale = Vector3.one;
    }
  }

  private void PlayerReleasedTouchHandler(int touchId, Vector3 position) {
    if (touchId != selectedTouchId || (characterToFollow == null && lobbyCharacterToFollow == null)) {
      return;
    }
    // Resubscribing happens before any early return, so the widget can be touched again even when
    // no emote plays.
    TouchModel.instance.touchBeginEvent += PlayerTouchHandler;
    selectedTouchId = -1;
    HideIcons();
    CancelInvoke("ShowIcons");
    // During cooldown or after death the selection ends with icons hidden and nothing played.
    if (!canDoEmoticon || (characterToFollow != null && characterToFollow.characterState.characterLife == CharacterLife.Dead)) {
      return;
    }
    // Set only when the chosen slot holds an emoticon, so releasing on an empty slot or with no
    // direction starts no cooldown.
    bool canDoEmote = false;
    if (selectedDirection == Direction.UP) {
      if (emoticons[0] != null) {
        if (characterToFollow != null) {
          characterToFollow.PlayEmoticon(emoticons[0].emoticonInfo);
        }
        if(lobbyCharacterToFollow!=null){
			lobbyCharacterToFollow.PlayEmoticon(emoticons[0].emoticonInfo);
		}
        canDoEmote = true;
      }
    } else if (selectedDirection == Direction.DOWN) {
      if (emoticons[1] != null) {
       
	   if (characterToFollow != null) {
          characterToFollow.PlayEmoticon(emoticons[1].emoticonInfo);
        }
        if(lobbyCharacterToFollow!=null){
			lobbyCharacterToFollow.PlayEmoticon(emoticons[1].emoticonInfo);
		}
        canDoEmote = true;
      }
    } else if (selectedDirection == Direction.LEFT) {
      if (emoticons[2] != null) {
        if (characterToFollow != null) {
          characterToFollow.PlayEmoticon(emoticons[2].emoticonInfo);
        }
        if (lobbyCharacterToFollow != null) {
          lobbyCharacterToFollow.PlayEmoticon(emoticons[2].emoticonInfo);
        }
        canDoEmote = true;
      }
    } else if (selectedDirection == Direction.RIGHT) {
      if (emoticons[3] != null) {
	  
  if (characterToFollow != null) {
          characterToFollow.PlayEmoticon(emoticons[3].emoticonInfo);
        }
        if(lobbyCharacterToFollow!=null){
			lobbyCharacterToFollow.PlayEmoticon(emoticons[3].emoticonInfo);
		}
        canDoEmote = true;
      }
    }
    if (canDoEmote) {
      canDoEmoticon = false;
      // The cooldown lasts ServerVarsModel.emoticonCooldown seconds before EmoticonCooldown runs.
      Invoke("EmoticonCooldown", ServerVarsModel.emoticonCooldown);
    }

    // reset back to character's position
    if (lobbyCharacterToFollow != null) {
      Vector3 screenPosition = Camera.main.WorldToScreenPoint(lobbyCharacterToFollow.gameObject.transform.position);
      Vector3 guipPosition = HUD.instance.hudCamera.ScreenToWorldPoint(screenPosition) + new Vector3(0, -1.0f, 0);
      guipPosition.z = 7.0f;
      transform.position = guipPosition; 
    }
  }

  // redisplay emoticons
  private void EmoticonCooldown() {
    canDoEmoticon = true;
    foreach (EmoticonScript emoticon in emoticons) {
      if (emoticon != null) {
        emoticon.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Following a director clears any lobby character and subscribes to its death event, so a held
  /// selection ends when it dies.
  /// </summary>
  public void SetCharacterToFollow(CharacterDirector director) {
    characterToFollow = director;
    lobbyCharacterToFollow = null;
    if (characterToFollow != null) {
      characterToFollow.characterDeathDelegate += CharacterDeathHandler;
    }
  }

  /// <summary>
  /// The lobby widget is placed once, 1 unit below the character's projected position at z 7;
  /// passing null moves it to the parent's origin instead.
  /// </summary>
  public void SetLobbyCharacterToFollow(LobbyCharacter lobbyCharacter) {
    characterToFollow = null;
    lobbyCharacterToFollow = lobbyCharacter;
    if (lobbyCharacter != null) {
      Vector3 position = Camera.main.WorldToScreenPoint(lobbyCharacterToFollow.gameObject.transform.position);
      Vector3 guipPosition = HUD.instance.hudCamera.ScreenToWorldPoint(position) + new Vector3(0, -1.0f, 0);
      guipPosition.z = 7.0f;
      transform.position = guipPosition; 
    } else {
      transform.localPosition = new Vector3(0, 0, 0);
    }
  }

  /// <summary>
  /// Restores the director's pointer, which ShowIcons hides while the icons are up.
  /// </summary>
  public void HideIcons() {
    if (topIcon != null) {
      topIcon.SetActive(false);
    }
    if (leftIcon != null) {
      leftIcon.SetActive(false);
    }
    if (bottomIcon != null) {
      bottomIcon.SetActive(false);
    }
    if (rightIcon != null) {
      rightIcon.SetActive(false);
    }
    if (characterToFollow != null && characterToFollow.pointer != null) {
      characterToFollow.pointer.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Runs through Invoke from the begin handler. During cooldown the icons still appear, but with
  /// their emoticons switched off.
  /// </summary>
  private void ShowIcons() {
    if (topIcon != null) {
      topIcon.SetActive(true);
    }
    if (leftIcon != null) {
      leftIcon.SetActive(true);
    }
    if (bottomIcon != null) {
      bottomIcon.SetActive(true);
    }
    if (rightIcon != null) {
      rightIcon.SetActive(true);
    }
    // display the emoticons
    if (canDoEmoticon) {
      foreach (EmoticonScript emoticon in emoticons) {
        if (emoticon != null) {
          emoticon.SetActive(true);
        }
      }
    } else {
      foreach (EmoticonScript emoticon in emoticons) {
        if (emoticon != null) {
          emoticon.SetActive(false);
        }
      }
    }
    if (characterToFollow != null && characterToFollow.pointer != null) {
      characterToFollow.pointer.gameObject.SetActive(false);
    }

    // animation of quick chat icons
    float animationTime = 0.2f;
    GHTool.StopAnimation(topIcon.gameObject);
    topIcon.transform.localPosition = Vector3.zero;
    topIcon.transform.localScale = Vector3.zero;
    GHTool.StopAnimation(leftIcon.gameObject);
    leftIcon.transform.localPosition = Vector3.zero;
    leftIcon.transform.localScale = Vector3.zero;
    GHTool.StopAnimation(bottomIcon.gameObject);
    bottomIcon.transform.localPosition = Vector3.zero;
    bottomIcon.transform.localScale = Vector3.zero;
    GHTool.StopAnimation(rightIcon.gameObject);
    rightIcon.transform.localPosition = Vector3.zero;
    rightIcon.transform.localScale = Vector3.zero;
    GHTool.MoveTo(topIcon.gameObject, Vector3.up * 4, animationTime);
    GHTool.ScaleTo(topIcon.gameObject, Vector3.one, animationTime);
    GHTool.MoveTo(leftIcon.gameObject, Vector3.left * 4, animationTime);
    GHTool.ScaleTo(leftIcon.gameObject, Vector3.one, animationTime);
    GHTool.MoveTo(bottomIcon.gameObject, Vector3.down * 4, animationTime);
    GHTool.ScaleTo(bottomIcon.gameObject, Vector3.one, animationTime);
    GHTool.MoveTo(rightIcon.gameObject, Vector3.right * 4, animationTime);
    GHTool.ScaleTo(rightIcon.gameObject, Vector3.one, animationTime);
  }

  /// <summary>
  /// Destroys any previous emoticon instances, then rebuilds one per slot from EmoticonModel's
  /// player emoticons 0 to 3, parenting each to its icon.
  /// </summary>
  public void InitEmoticons() {
    for (int i = 0; i < 4; i++) {
      if (emoticons[i] != null) {
        GameObject.Destroy(emoticons[i].gameObject);
      }
    }
    canDoEmoticon = true;
    // Each instance and its direct children are put on the RaceHUD layer; deeper descendants keep
    // their own layer.
    int layer = LayerMask.NameToLayer("RaceHUD");

    // Scales are reset because the move handler may have left an icon enlarged.
    topIcon.transform.localScale = Vector3.one;
    bottomIcon.transform.localScale = Vector3.one;
    leftIcon.transform.localScale = Vector3.one;
    rightIcon.transform.localScale = Vector3.one;

    for (int i = 0; i < 4; i++) {
      Emoticon emoticon = EmoticonModel.instance.GetPlayerEmoticon(i);
      GameObject emoticonInstance = EmoticonModel.instance.CreateEmoticon(emoticon);
      if (emoticonInstance != null) {
        emoticonInstance.layer = layer;
        foreach (Transform child in emoticonInstance.transform) {
          child.gameObject.layer = layer;
        }
        Transform parent = null;
        switch(i) {
        case 0:
          parent = topIcon.transform;
          break;
        case 1:
          parent = bottomIcon.transform;
          break;
        case 2:
          parent = leftIcon.transform;
          break;
        case 3:
          parent = rightIcon.transform;
          break;
        }
        emoticonInstance.transform.parent = parent;
        emoticonInstance.transform.localPosition = Vector3.zero;
        emoticons[i] = emoticonInstance.GetComponent<EmoticonScript>();
      }
    }
  }

  /// <summary>
  /// Removes the touch subscriptions and the death subscription of the director followed at the
  /// time of destruction.
  /// </summary>
  protected void OnDestroy() {
    TouchModel.instance.touchBeginEvent -= PlayerTouchHandler;
    TouchModel.instance.touchMoveEvent -= PlayerHoldTouchHandler;
    TouchModel.instance.touchEndEvent -= PlayerReleasedTouchHandler;
    if (characterToFollow != null) {
      characterToFollow.characterDeathDelegate -= CharacterDeathHandler;
    }
  }

  /// <summary>
  /// A death during a hold is handled as a release. The release handler then hides the icons and
  /// resubscribes to begin events, but plays no emote because the character is dead.
  /// </summary>
  protected void CharacterDeathHandler(CharacterDirector cd, ReactionID reaction, float deathTime) {
    if (selectedTouchId >= 0) {
      PlayerReleasedTouchHandler(selectedTouchId, Vector3.zero);
    }
  }
}
