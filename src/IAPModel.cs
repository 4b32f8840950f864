// Stand-in for the game's in-app purchases (IAPModel, the store's billing): there is no billing here, so it answers unpaid: the bank shows that nothing can be bought (its one button leads to the free diamond offers) and a purchase never completes.
using UnityEngine;

public class IAPModel : MonoBehaviour
{
	public static IAPModel instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The bank would list the diamond packs and the way to the free diamond offers; without
	/// billing it tells the player that buying is not available, and its button opens the free
	/// diamond offers (FreeDiamondsPanel).
	/// </summary>
	public void ShowBankPanel()
	{
		Debug.Log("IAPModel.ShowBankPanel: no billing here, nothing can be bought");
		AlertPanelScript panel = PanelModel.instance.CreateAlertPanel(FreeDiamondsButtonHandler, null, "BANK", "NOT_SUPPORTED");
		panel.SetYesButtonText("FREE_DIAMOND");
	}

	private void FreeDiamondsButtonHandler(PanelScript iPanelScript)
	{
		PanelModel.instance.CreatePanel(Resources.Load("Prefabs/FreeDiamondsPanel") as GameObject);
	}
}
