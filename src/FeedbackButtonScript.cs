/*
 * Shows a feedback button only in test mode; pressing it starts the feedback flow and slides the
 * button away. The button's parent object is what slides in and out.
 */
using UnityEngine;

public class FeedbackButtonScript : MonoBehaviour {
	
	public static FeedbackButtonScript instance;
	
	public tk2dButton feedbackButton;
	
	void Awake()
	{
		// Exposed as a static singleton; a later instance replaces the earlier one.
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		feedbackButton.ButtonDownEvent += FeedbackButtonPressed;		
		if(GameModel.isTestMode){
			MoveInButton();
		}else{
			MoveOutButton();
		}
	}
	
	void FeedbackButtonPressed(tk2dButton source)
	{
		BetaFeedbackController.instance.TriggerFeedback();
		// Hides the button after one press; it returns only if MoveInButton is called again.
		instance.MoveOutButton();
	}
	
	public void MoveOutButton()
	{
		GHTool.MoveOut(transform.parent.gameObject, true);
	}
	
	public void MoveInButton()
	{
		GHTool.MoveIn(transform.parent.gameObject);
	}
}
