/*
 * Drives the HUD strip of currency, energy, XP and sale widgets. Awake publishes a static
 * instance. Start subscribes to language, currency, energy and model-sync events and wires each
 * button to a handler that plays a tap sound and opens a panel or detail bubble. Currency and
 * energy events start coroutines that push current values into the CurrencyBars. Model sync shows
 * or hides the sale widget, restarts its countdown and may schedule the sale popup. OnDestroy
 * removes the event subscriptions.
 */
using UnityEngine;
using System.Collections;

public class StatsBar : MonoBehaviour {

#region Public Properties
	public CurrencyBar playerGoldBar;
	public tk2dButton goldButton;
	
	public CurrencyBar playerDiamondBar;
	public tk2dButton diamondsButton;
	public tk2dButton iapSalesButton;

	public CurrencyBar playerBeansBar;
	public tk2dButton beansButton;
	
	public CurrencyBar playerEnergyBar;
	public tk2dButton energyButton;
	
	public CurrencyBar playerEXPBar;
	public tk2dButton xpButton;
	
	public CurrencyBar playerCPBar;
	public tk2dButton cpButton;
	
	/// <summary>
	/// Assigned in Awake; if several StatsBars exist, the last one to wake is kept.
	/// </summary>
	public static StatsBar instance;

	public tk2dButton optionsButton;
	
	public GameObject currencyGO;
	public GameObject playerInfoGO;

	public GameObject iapSalesGO;
	public SpriteText timeLeftLabel;
	
	public SpriteText languageText;

#endregion
	
#region Mono
	void Awake() {
		instance = this;

		// Cleared so the sale countdown shows nothing before UpdateSalesTimer's first tick.
		timeLeftLabel.Text = string.Empty;
	}
	
	void Start() {
		// Each subscription made here has a matching removal in OnDestroy.
		LocalizationModel.languageChangedDelegate += UpdateLanguage;

		PlayerModel.instance.playerCurrencyUpdateDelegate += PlayerCurrencyUpdateHandler;
		EnergyController.instance.playerEnergyUpdateDelegate += PlayerEnergyUpdateHandler;
		PlayerModel.playerModelSyncedDelegate += PlayerModelSyncedHandler;
		
		optionsButton.viewCamera = HUD.instance.hudCamera;
		optionsButton.ButtonPressedEvent += OptionsPressedDownHandler;
		
		goldButton.viewCamera = HUD.instance.hudCamera;
		goldButton.ButtonPressedEvent += GoldPressedDownHandler;
		
		beansButton.viewCamera = HUD.instance.hudCamera;
		beansButton.ButtonPressedEvent += WoodPressedDownHandler;
		
		energyButton.viewCamera = HUD.instance.hudCamera;
		energyButton.ButtonPressedEvent += EnergyPressedDownHandler;
		
		xpButton.viewCamera = HUD.instance.hudCamera;
		xpButton.ButtonPressedEvent += XPPressedDownHandler;
		
		cpButton.viewCamera = HUD.instance.hudCamera;
		cpButton.ButtonPressedEvent += CPPressedDownHandler;
		
		diamondsButton.viewCamera = HUD.instance.hudCamera;
		diamondsButton.ButtonPressedEvent += DiamondsPressedDownHandler;
		
		iapSalesButton.viewCamera = HUD.instance.hudCamera;
		iapSalesButton.ButtonPressedEvent += IAPSalesDownHandler;

		UpdateLanguage();
	}
	
#endregion
	
	/// <summary>
	/// Polls once per second while the gold vault level is 0, then sets gold and diamonds. It polls
	/// again on the monster shop level before setting beans and XP. currencyUpdateWait picks
	/// UpdateCurrencyBar over UpdateCurrencyBarNow; XP always uses UpdateCurrencyBarNow.
	/// </summary>
	IEnumerator SetPlayerCurrency(bool currencyUpdateWait) {
		while(GoldVaultModel.instance.Level == 0) {
			yield return new WaitForSeconds(1);
		}
		Currency playerCurrency = PlayerModel.instance.playerCurrency;

		if(playerGoldBar != null) {
			if(currencyUpdateWait) {
				playerGoldBar.UpdateCurrencyBar(playerCurrency.Gold, GoldVaultModel.instance.CurrentGoldCapacity);
			} else {
				playerGoldBar.UpdateCurrencyBarNow(playerCurrency.Gold, GoldVaultModel.instance.CurrentGoldCapacity);
			}
		}
		if(playerDiamondBar != null) {
			if(currencyUpdateWait) {
				playerDiamondBar.UpdateCurrencyBar(playerCurrency.Diamonds, 0);
			} else {
				playerDiamondBar.UpdateCurrencyBarNow(playerCurrency.Diamonds, 0);
			}
		}
		
		// Beans wait on their own condition, so gold and diamonds can already be shown while beans
		// are still pending. If the level stays 0, this coroutine never finishes.
		while(MonsterShopModel.instance.Level == 0) {
			yield return new WaitForSeconds(1);
		}
		if(playerBeansBar != null) {
			if(currencyUpdateWait) {
				playerBeansBar.UpdateCurrencyBar(playerCurrency.Beans, MonsterShopModel.instance.CurrentBeanCapacity);
			} else {
				playerBeansBar.UpdateCurrencyBarNow(playerCurrency.Beans, MonsterShopModel.instance.CurrentBeanCapacity);
			}
		}
		
		if(playerEXPBar != null) {
			playerEXPBar.UpdateCurrencyBarNow(PlayerModel.instance.currentXP, PlayerModel.instance.currentLevelXPRequired);
		}
	}
	
	
	IEnumerator SetPlayerEnergy() {
		// Values are read only after the 0.3-second delay, not at the moment of the event.
		yield return new WaitForSeconds(0.3f);
		if(playerEnergyBar != null) {
			playerEnergyBar.UpdateCurrencyBarNow(EnergyController.instance.CurrentEnergy, EnergyController.instance.MaxEnergy);
		}
	}
	
	/// <summary>
	/// Each event starts a new coroutine. Several events in a row can leave overlapping coroutines,
	/// each applying values when its waits end.
	/// </summary>
	private void PlayerCurrencyUpdateHandler(bool currencyUpdateWait) {
		StartCoroutine(SetPlayerCurrency(currencyUpdateWait));
	}
	
	private void PlayerEnergyUpdateHandler() {
		StartCoroutine(SetPlayerEnergy());
	}
	
	/// <summary>
	/// The options button's visibility follows the argument and defaults to shown.
	/// </summary>
	public void MoveStatsBarIn(bool iShowOptions = true) {
		GHTool.MoveIn(currencyGO);
		GHTool.MoveIn(playerInfoGO);
		
		optionsButton.gameObject.SetActive(iShowOptions);
	}
	public void MoveStatsBarOut() {
		GHTool.MoveOut(currencyGO, true);
		GHTool.MoveOut(playerInfoGO, true);
	}
	
	public void OptionsPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PanelModel.instance.CreatePanel(Resources.Load("Prefabs/OptionsPrefab") as GameObject);
	}
	
	public void GoldPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// Every press instantiates a new bubble from Resources; nothing here limits how many exist
		// at once.
		GameObject goldDetailBubble = Instantiate(Resources.Load("Prefabs/HUD/GoldDetailBubble")) as GameObject;
	}
	
	/// <summary>
	/// The beans button is wired to this handler, which loads the WoodDetailBubble prefab.
	/// </summary>
	public void WoodPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameObject woodDetailBubble = Instantiate(Resources.Load("Prefabs/HUD/WoodDetailBubble")) as GameObject;
	}
	
	public void EnergyPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameObject energyDetailBubble = Instantiate(Resources.Load("Prefabs/HUD/EnergyDetailBubble")) as GameObject;
	}
	
	public void XPPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameObject xpDetailBubble = Instantiate(Resources.Load("Prefabs/HUD/XPDetailBubble")) as GameObject;
	}
	
	public void CPPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		GameObject cpDetailBubble = Instantiate(Resources.Load("Prefabs/HUD/CPDetailBubble")) as GameObject;
	}
	
	private void PlayerModelSyncedHandler() {
		CheckIAPSales();
	}
	
	public void DiamondsPressedDownHandler(tk2dButton iButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		IAPModel.instance.ShowBankPanel();
	}
	
	public void IAPSalesDownHandler(tk2dButton iapSalesButton) {
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		PlayerModel.instance.ShowIAPSalesPanel();
	}
	
	/// <summary>
	/// Shows the sale widget only while a sale is on. The timer is stopped and started by name, so
	/// repeated syncs leave a single countdown running. The popup is scheduled 2 seconds later when
	/// at most 3 hours remain and more than 24 hours have passed since the last popup. Example: 2.5
	/// hours left and a popup 30 hours ago shows one and records now; another sync 10 hours later
	/// does not.
	/// </summary>
	public void CheckIAPSales() {
		iapSalesGO.SetActive(PlayerModel.instance.IsIAPSaleOn());
		if(PlayerModel.instance.IsIAPSaleOn()) {
			StopCoroutine("UpdateSalesTimer");
			StartCoroutine("UpdateSalesTimer");
			
			if(PlayerModel.instance.GetIAPSaleTimeLeft().TotalHours <= 3) {
				if((GameModel.instance.GetCurrentTime() - PlayerModel.instance.lastIAPSalePopUpTime).TotalHours > 24) {
					PlayerModel.instance.lastIAPSalePopUpTime = GameModel.instance.GetCurrentTime();
					PlayerModel.instance.ShowIAPSalesPanelWithSoundSoon(2f);
				}
			}
		}
	}
	
	/// <summary>
	/// Waits before each read, so the label updates a second after the start. Once time left goes
	/// negative, the widget is hidden and the loop ends.
	/// </summary>
	private IEnumerator UpdateSalesTimer() {
		// Update once per second until the sale is over.
		bool saleStillOn = true;
		while(saleStillOn) {
			
			yield return new WaitForSeconds(1);
			System.TimeSpan timeLeft = PlayerModel.instance.GetIAPSaleTimeLeft();
			if(timeLeft.TotalSeconds >= 0) {
				timeLeftLabel.Text = GHTool.ShowTimeSpan(timeLeft);
			} else {
				iapSalesGO.SetActive(false);
				saleStillOn = false;
			}
		}
		
		
	}
	
	private void UpdateLanguage() {
		// In test mode the current language name is shown in red; otherwise the label is blanked.
		if(GameModel.isTestMode) {
			LocalizationModel.instance.SetFont(languageText, LocalizationModel.GHFont.ConsolasRed, false);
			languageText.Text = LocalizationModel.instance.currentLanguage.ToString();
		} else {
			languageText.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Removes the handlers from the static and instance delegates so a destroyed bar is no longer
	/// called.
	/// </summary>
	private void OnDestroy() {
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
		PlayerModel.instance.playerCurrencyUpdateDelegate -= PlayerCurrencyUpdateHandler;
		EnergyController.instance.playerEnergyUpdateDelegate -= PlayerEnergyUpdateHandler;
		PlayerModel.playerModelSyncedDelegate -= PlayerModelSyncedHandler;
		
		optionsButton.ButtonPressedEvent -= OptionsPressedDownHandler;
		goldButton.ButtonPressedEvent -= GoldPressedDownHandler;
		
		beansButton.ButtonPressedEvent -= WoodPressedDownHandler;

		energyButton.ButtonPressedEvent -= EnergyPressedDownHandler;

		xpButton.ButtonPressedEvent -= XPPressedDownHandler;

		cpButton.ButtonPressedEvent -= CPPressedDownHandler;

		diamondsButton.ButtonPressedEvent -= DiamondsPressedDownHandler;
	}
}
