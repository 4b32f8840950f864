// Stand-in for the game's in-app purchases (IAPModel, the store's billing): there is no billing here, so it answers unpaid: the bank shows that nothing can be bought and a purchase never completes.
using UnityEngine;

public class IAPModel : MonoBehaviour
{
	public static IAPModel instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The bank would list the diamond packs; without billing it tells the player that buying is
	/// not available.
	/// </summary>
	public void ShowBankPanel()
	{
		Debug.Log("IAPModel.ShowBankPanel: no billing here, nothing can be bought");
		PanelModel.instance.CreateAlertPanel(null, null, "BANK", "NOT_SUPPORTED");
	}
}
