// Stand-in for the game's beta feedback form (BetaFeedbackController), an outside service: the form is not here, so a request for it is only logged.
using UnityEngine;

public class BetaFeedbackController : MonoBehaviour
{
	public static BetaFeedbackController instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Opens the feedback form, which is an outside service: here the request is logged.
	/// </summary>
	public void TriggerFeedback()
	{
		Debug.Log("BetaFeedbackController.TriggerFeedback: the feedback form is an outside service, not here");
	}
}
