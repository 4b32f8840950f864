/*
 * Shows one town character, either the player (when no friend is set) or a friend, as an animated
 * sprite built from a prefab, with a name plate and a status icon. Initialize does the building:
 * it swaps out any previous sprite while keeping its scale and animation, picks the customization
 * from the player model or the friend record, and fills in the name and status. Handlers
 * subscribed in Awake rebuild the sprite when the matching customization changes and refresh the
 * status icon, and OnDestroy removes each of those subscriptions.
 */
using UnityEngine;
 
public class TownCharacter : MonoBehaviour
{
	public tk2dButton characterButton;
	public SpriteText nameText;
	public tk2dSprite statusSprite;
	public tk2dSprite shadow;
	public GameObject nameGO; // The name plate game object
	public tk2dSprite nameBG; // The blur background on the name
	
	/// <summary>
	/// Null means this character stands for the player; CharacterButtonHandler,
	/// PlayerCustomizationUpdateHandler and Initialize branch on it.
	/// </summary>
	protected FriendsInfo friend;
	protected CharacterLWFSprite characterSprite;
	/// <summary>
	/// Last customization used to build the sprite; the update handlers compare against it so an
	/// unchanged customization causes no rebuild.
	/// </summary>
	protected CharacterCustomization currentCustomization;	

	void Awake()
	{
		characterButton.ButtonPressedEvent += CharacterButtonHandler;
		
		ChatController.instance.onFriendStatusUpdated += FriendStatusUpdateHandler;
		
		FriendsInfo.friendsInfoUpdatedDelegate += FriendsInfoUpdatedHandler;
		
		PlayerCustomizationModel.characterCustomizationUpdateDelegate += PlayerCustomizationUpdateHandler;
	}
	
	/// <summary>
	/// Unsubscribes from the static and singleton events so they stop calling into this destroyed
	/// object; this also runs when Initialize destroys the object because a prefab is missing.
	/// </summary>
	void OnDestroy()
	{
		characterButton.ButtonPressedEvent -= CharacterButtonHandler;
		ChatController.instance.onFriendStatusUpdated -= FriendStatusUpdateHandler;
		FriendsInfo.friendsInfoUpdatedDelegate -= FriendsInfoUpdatedHandler;
		PlayerCustomizationModel.characterCustomizationUpdateDelegate -= PlayerCustomizationUpdateHandler;
	}
	
	#region Handlers
	void CharacterButtonHandler(tk2dButton iButton)
	{
		if(friend != null)	//we're dealing with a friend
		{
			FriendsPanel.instance.MovePanelIn();
			FriendsPanel.instance.SelectTab(friend.playerID);
		}
		else if(PlayerStatsPanel.instance != null)	//we're dealing with yourself
		{
			PlayerStatsPanel.instance.Show();
			PlayerStatsPanel.instance.LoadPanel();
		}
	}
		
	void FriendStatusUpdateHandler(string user, int status, bool gotMessage, object message)
	{
		if(FriendsModel.instance.GetFriendsInfo(user) == friend)
			ChangeOnlineStatus(status);
	}
	#endregion
	
	private void PlayerCustomizationUpdateHandler()
	{
		// Only the player's own character follows this event; friends are rebuilt through
		// FriendsInfoUpdatedHandler instead.
		if(friend != null)
			return; 
		
		if(PlayerCustomizationModel.instance.currentCharacterCustomization != currentCustomization)
		{	
			currentCustomization = PlayerCustomizationModel.instance.currentCharacterCustomization;
			Initialize(null);
		}
	}
	
	void FriendsInfoUpdatedHandler(FriendsInfo friendsInfo)
	{
		// The delegate is static and fires for every friend record, so updates for any record
		// other than the one shown here are ignored.
		if(friendsInfo == null || friendsInfo != friend)
			return; 
		
		if(friendsInfo.playerCustomization != currentCustomization)
		{	
			currentCustomization = friendsInfo.playerCustomization;
			Initialize(friendsInfo);
		}
	}

	/// <summary>
	/// Initialize the specified friend.
	/// If friend is null, it's yourself
	/// </summary>
	/// <param name='friend'>
	/// Friend info.
	/// </param>
	public void Initialize(FriendsInfo friend)
	{
		// Destroy the old character if there is one
		Vector3 oldScale = Vector3.one;
		
		// Captured so the replacement sprite carries on with the old one's animation and scale;
		// with no old sprite it starts standing at unit scale.
		CharacterAnimations currentAnim = CharacterAnimations.Stand; 
		if(characterSprite != null) {
			oldScale = characterSprite.transform.localScale;
			currentAnim = characterSprite.currentAnimation;
			Destroy(characterSprite.gameObject);
		}
			
		this.friend = friend;
		currentCustomization = friend == null ? PlayerCustomizationModel.instance.currentCharacterCustomization : friend.playerCustomization;
		
		// The prefab path is the customization's string form between a fixed folder prefix and a
		// Prefab suffix, loaded from Resources.
		string characterID = "Prefabs/Characters/"+currentCustomization+"Prefab";
		GameObject charPrefab = Resources.Load(characterID) as GameObject; 
		if(charPrefab == null)
		{
			Destroy(gameObject);	//remove character, otherwise camera won't be able to recognize anything
			return;
		}
		
		GameObject tempCharacter = Instantiate(charPrefab) as GameObject;
				
		if(tempCharacter != null) {
			// Parented at the local origin so the sprite sits where SetSpriteScale lays out the
			// shadow and name plate.
			tempCharacter.transform.parent = transform;
			tempCharacter.transform.localPosition = Vector3.zero;
			tempCharacter.transform.localScale = oldScale;
			characterSprite = tempCharacter.GetComponent<CharacterLWFSprite>();
			characterSprite.PlayAnimation(currentAnim, true);
		}
		
		if(friend != null) {	//fill in the data with that of the friend's
			nameText.Text = friend.playerName;
			ChangeOnlineStatus(friend.status);
		}
		else {	//fill in data with yours'
			nameText.Text = PlayerModel.instance.displayName;
			statusSprite.spriteId = statusSprite.GetSpriteIdByName("BlueStar");
		}
		
		//left-align the status sprite
		statusSprite.transform.position = nameText.transform.position + 
			(nameText.TotalWidth/2.0f + 0.5f)*Vector3.left;
	}
	
	public void ChangeOnlineStatus(int newStatus)
	{
		// Only 2, 6 and 0 change the icon; any other status value leaves the icon that is already
		// shown.
		if(newStatus == 2)
			statusSprite.spriteId = statusSprite.GetSpriteIdByName("StatusOnline");
		else if(newStatus == 6)
			statusSprite.spriteId = statusSprite.GetSpriteIdByName("StatusInGame");
		else if(newStatus == 0)
			statusSprite.spriteId = statusSprite.GetSpriteIdByName("StatusOffline");
	}
	
	#region Animation, Anim Helper Methods
	// Resize the character
	public void SetSpriteScale(Vector3 newScale)
	{
		if(characterSprite != null) {
			characterSprite.transform.localScale = newScale;
		}
		
		// Reposition the shadow and the name plate
		shadow.transform.localPosition = new Vector3(0.0f, -newScale.y/2, 0.001f);
		// The shadow sits at the sprite's bottom edge and the name plate half a unit lower, e.g. a
		// scale height of 2 puts the shadow at -1 and the plate at -1.5; the small z offsets
		// separate them in depth.
		nameGO.transform.localPosition = new Vector3(0.0f, -newScale.y/2-0.5f, -0.001f);
	}
	
	// Passthrough to the LWF sprite
	public void PlayAnimation(CharacterAnimations anim, bool looped = false)
	{
		if(characterSprite != null)
			characterSprite.PlayAnimation(anim, looped);
	}
	
	public CharacterAnimations GetCurrentAnimation()
	{
		if(characterSprite != null)
			return characterSprite.currentAnimation;
		
		// None tells the caller that no sprite has been built yet.
		return CharacterAnimations.None;
	}
	#endregion
}
