/*
 * Fills one chat row with the sender's name in one of two colours, the time as HH:MM and the
 * message text. It then stretches the background sprite, box collider and child button to fit the
 * number of lines the text wraps to.
 */
using UnityEngine;
using System;

public class ChatContainer : MonoBehaviour {

	public SpriteText containerText;
	public tk2dSprite bgSprite;
	public Vector3 bgSpriteDarkColour = new Vector3(0.85f, 0.8f, 0.72f);
	public int spriteLineY = 20;
	public int spriteExtraY = 10;

	public float clickAreaLineY = 0.37f;
	public float clickAreaExtraY = 0.18f;

	public float colliderLineY = 0.74f;
	public float colliderExtraY = 0.36f;

	/// <summary>
	/// Inline colour tags put in front of parts of the text. The sender's name gets one of the two
	/// name tags, then TEXT_COLOR switches back for the time and message.
	/// </summary>
	private string TEXT_COLOR = "[#000000]";
	private string COLOR_MY_NAME = "[#00C5CD]";
	private string COLOR_OTHER_NAME = "[#FFA500]";
	
	void Awake() {

	}

	// Update is called once per frame
	void Update () {
	
	}

  public void SetText(ChatMessage message, bool bgColour1) {
    	DateTime messageDateTime = message.chatMessageTime;
    
    	// Minutes and hours are zero-padded by hand, so 7 becomes "07".
    	double messageTimeMin = messageDateTime.Minute;
    	string messageMin = messageTimeMin.ToString();
    	if (messageTimeMin < 10)
    		messageMin = "0" + messageMin;
    
    	double messageTimeHour = messageDateTime.Hour;
    	string messageHour = messageTimeHour.ToString();
    	if (messageTimeHour < 10)
    		messageHour = "0" + messageHour;
    
    	// Messages whose sender matches the logged-in name get the own-name colour.
    	if (message.sender == PlayerModel.instance.loginName)	
    		containerText.Text = COLOR_MY_NAME +  message.sender + TEXT_COLOR + " (" + messageHour + ":" + messageMin + "): " + message.chatMessageText;
    	else
    		containerText.Text = COLOR_OTHER_NAME +  message.sender + TEXT_COLOR + " (" + messageHour + ":" + messageMin + "): " + message.chatMessageText;

    	if (bgSprite != null) {
    	  	Vector3 tempScale = bgSprite.scale;
    	  	// Each height is the fixed extra plus lines times per-line size. For the sprite, 3
    	  	// lines give 10 + 3 * 20 = 70.
    	  	tempScale.y = spriteExtraY + (containerText.GetDisplayLineCount() * spriteLineY);
    		bgSprite.scale = tempScale;
    	}

    	BoxCollider chatCollider = gameObject.GetComponent<BoxCollider>();
    	if (chatCollider != null) {
    		Vector3 tempSize = chatCollider.size;
    		tempSize.y = colliderExtraY + (containerText.GetDisplayLineCount() * colliderLineY);
    		chatCollider.size = tempSize;
    	}
  
    	UIButton uiButton = gameObject.GetComponentInChildren<UIButton>();
    	if (uiButton != null) {
    		Vector3 tempScale = uiButton.gameObject.transform.localScale;
    		tempScale.y = clickAreaExtraY + (containerText.GetDisplayLineCount() * clickAreaLineY);
    		uiButton.gameObject.transform.localScale = tempScale;
    	}
  }
}
