using UnityEngine;

/// <summary>
/// An emoticon object: shows its emoticon's sprite, and in a race follows a character (or its
/// position indicator avatar) for ServerVarsModel.emoticonDuration seconds, then goes away.
/// </summary>
public class EmoticonScript : MonoBehaviour
{
	public tk2dSprite emoticonSprite;
	
	// Above the character's head; beside an indicator avatar, slightly nearer the camera.
	public Vector3 characterOffset = new Vector3(0f, 2.5f, -0.5f);
	public Vector3 indicatorOffset = new Vector3(1f, 0f, -0.1f);
	
	public float popTime = 0.2f;
	
	private Emoticon emoticon;
	private Transform followTransform;
	private Vector3 followOffset;
	private bool isFollowing = false;
	
	/// <summary>
	/// Setting the emoticon shows its sprite, named after the emoticon ID.
	/// </summary>
	public Emoticon emoticonInfo
	{
		get { return emoticon; }
		set
		{
			emoticon = value;
			if (emoticon != null && emoticonSprite != null)
			{
				emoticonSprite.SetSprite(emoticon.emoticonID);
			}
		}
	}
	
	void LateUpdate()
	{
		if (!isFollowing)
		{
			return;
		}
		
		// The character or avatar is gone, and the emoticon with it.
		if (followTransform == null)
		{
			Destroy(gameObject);
			return;
		}
		
		transform.position = followTransform.position + followOffset;
	}
	
	public void SetActive(bool iActive)
	{
		gameObject.SetActive(iActive);
	}
	
	/// <summary>
	/// Follows the character (the race's CharacterDirector) above its head.
	/// </summary>
	public void SetCharacterToFollow(Component iCharacter)
	{
		Follow(iCharacter.transform, characterOffset);
	}
	
	/// <summary>
	/// Follows a position indicator avatar, on the HUD layer as the avatar is.
	/// </summary>
	public void SetIndicatorToFollow(GameObject iIndicator)
	{
		gameObject.layer = iIndicator.layer;
		foreach (Transform child in transform)
		{
			child.gameObject.layer = iIndicator.layer;
		}
		Follow(iIndicator.transform, indicatorOffset);
	}
	
	/// <summary>
	/// Pops the emoticon in and removes it after the emoticon duration.
	/// </summary>
	public void PlayAnimation()
	{
		GHTool.StopAnimation(gameObject);
		transform.localScale = Vector3.zero;
		GHTool.ScaleTo(gameObject, Vector3.one, popTime);
		Destroy(gameObject, ServerVarsModel.emoticonDuration);
	}
	
	private void Follow(Transform iTarget, Vector3 iOffset)
	{
		followTransform = iTarget;
		followOffset = iOffset;
		isFollowing = true;
		transform.position = followTransform.position + followOffset;
	}
}
