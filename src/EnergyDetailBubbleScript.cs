/*
 * Shows a detail bubble for the player's energy. It fills in localized labels, the maximum energy,
 * the recharge rate in minutes, a live countdown to the next energy point and the energy pack
 * count. Start subscribes SetTimeUntilNextEnergy to the energy controller's update delegate, so
 * the countdown restarts whenever energy changes, and UpdateTimeUntilNextEnergy then refreshes the
 * text once a second. The recharge button works only at zero energy and opens a confirmation panel
 * that refills with a pack if one is held, otherwise with diamonds. Teardown unsubscribes both
 * handlers before the base destroy runs.
 */
using System;
using UnityEngine;

public class EnergyDetailBubbleScript : StatDetailBubbleScript
{
	public SpriteText title;

	public SpriteText capacityLabel;

	public SpriteText rateLabel;

	public SpriteText nextLabel;

	public SpriteText packsLabel;

	public SpriteText capacity;

	public SpriteText rate;

	public SpriteText next;

	public SpriteText packs;

	public tk2dButton buyButton;

	public SpriteText buttonText;

	public tk2dSprite packIcon;

	public tk2dSlicedSprite buttonBackground;

	public tk2dSlicedSprite resourceBackground;

	public SpriteText resourceText;

	public tk2dSprite resourceIcon;

	/// <summary>
	/// Set by the buy handler and never cleared; it makes DestroyThis wait half a second instead of
	/// destroying at once.
	/// </summary>
	private bool pressed;

	/// <summary>
	/// Local copy of the controller's next-energy time, taken in SetTimeUntilNextEnergy and read on
	/// every countdown tick.
	/// </summary>
	private DateTime nextEnergyAt;

	private void Start()
	{
		global::LocalizationModel.instance.SetFont(this.title, LocalizationModel.GHFont.BayformanceBlue, false);
		global::LocalizationModel.instance.SetFontEnergyLabel(this.capacityLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		global::LocalizationModel.instance.SetFontEnergyLabel(this.rateLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		global::LocalizationModel.instance.SetFontEnergyLabel(this.nextLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		global::LocalizationModel.instance.SetFontEnergyLabel(this.packsLabel, LocalizationModel.GHFont.ConsolasGrey, false);
		global::LocalizationModel.instance.SetFont(this.capacity, LocalizationModel.GHFont.Cooper, true);
		global::LocalizationModel.instance.SetFont(this.rate, LocalizationModel.GHFont.Cooper, true);
		global::LocalizationModel.instance.SetFont(this.next, LocalizationModel.GHFont.Cooper, true);
		global::LocalizationModel.instance.SetFont(this.packs, LocalizationModel.GHFont.Cooper, true);
		global::LocalizationModel.instance.SetFont(this.buttonText, LocalizationModel.GHFont.BayformanceShadow, false);
		this.title.Text = global::LocalizationModel.instance.GetLocalizedString("ENERGY");
		this.capacityLabel.Text = global::LocalizationModel.instance.GetLocalizedString("CAPACITY") + " :";
		this.rateLabel.Text = global::LocalizationModel.instance.GetLocalizedString("RECHARGE_RATE") + " :";
		this.nextLabel.Text = global::LocalizationModel.instance.GetLocalizedString("NEXT_ENERGY_IN") + " :";
		this.packsLabel.Text = global::LocalizationModel.instance.GetLocalizedString("ENERGY_PACKS") + " :";
		this.capacity.Text = global::EnergyController.instance.MaxEnergy.ToString();
		// The interval is divided by 60 and shown with one decimal in place of [XXX], so an
		// interval of 90 becomes "1.5".
		this.rate.Text = global::GHTool.ReplaceStringInString(global::LocalizationModel.instance.GetLocalizedString("UPGRADE_TIME_MIN"), "[XXX]", (global::EnergyController.instance.EnergyRechargeInterval / 60f).ToString("F1"));
		this.SetTimeUntilNextEnergy();
		global::EnergyController.instance.playerEnergyUpdateDelegate = (Action)Delegate.Combine(global::EnergyController.instance.playerEnergyUpdateDelegate, new Action(this.SetTimeUntilNextEnergy));
		this.packs.Text = global::EnergyController.instance.energyPack.ToString();
		global::GHTool.SizeTextToMaxWidth(this.buttonText, global::LocalizationModel.instance.GetLocalizedString("RECHARGE_NOW"), 5f);
		// The press handler is attached only when energy is exactly zero. Otherwise the button
		// parts are only dimmed with low alpha, and taps do nothing.
		if (global::EnergyController.instance.playerEnergy == 0)
		{
			this.buyButton.viewCamera = global::HUD.instance.hudCamera;
			this.buyButton.ButtonDownEvent += new tk2dButton.ButtonHandlerDelegate(this.BuyPressedDownHandler);
		}
		else
		{
			this.packIcon.color = new Color(1f, 1f, 1f, 0.2f);
			this.buttonBackground.color = new Color(0.4375f, 0.4375f, 0.4375f, 0.2f);
			this.resourceText.color = new Color(1f, 1f, 1f, 0.25f);
			this.resourceIcon.color = new Color(1f, 1f, 1f, 0.25f);
			this.resourceBackground.color = new Color(1f, 1f, 1f, 0.3f);
		}
		// The cost preview prefers a pack, shown as a count of 1. With no packs it shows the
		// diamond refill cost from the server variables.
		if (global::EnergyController.instance.energyPack > 0)
		{
			this.resourceIcon.SetSprite("EnergyPack");
			this.resourceIcon.scale = new Vector3(0.3f, 0.3f, 1f);
			this.resourceText.Text = "1";
		}
		else
		{
			this.resourceText.Text = ServerVarsModel.refillEnergyDiamondCost.ToString();
		}
	}

	protected override void DestroyThis()
	{
		// With no press the delay is 0; after a press DestroyNow runs 0.5 seconds later.
		base.Invoke("DestroyNow", (float)((!this.pressed) ? 0 : 0.5f));
	}

	private void DestroyNow()
	{
		// This undoes the subscription made in Start. Without it the controller's delegate would
		// keep calling SetTimeUntilNextEnergy on this object after it is destroyed.
		global::EnergyController.instance.playerEnergyUpdateDelegate = (Action)Delegate.Remove(global::EnergyController.instance.playerEnergyUpdateDelegate, new Action(this.SetTimeUntilNextEnergy));
		// This runs even when the handler was never attached (energy above zero). Removing a
		// handler that is not subscribed leaves the event unchanged.
		this.buyButton.ButtonDownEvent -= new tk2dButton.ButtonHandlerDelegate(this.BuyPressedDownHandler);
		base.DestroyThis();
	}

	private void SetTimeUntilNextEnergy()
	{
		// Cancelling first keeps only one repeating timer alive across repeated energy updates. At
		// max energy the text stays "00:00" and no timer is started.
		base.CancelInvoke("UpdateTimeUntilNextEnergy");
		this.next.Text = "00:00";
		if (!global::EnergyController.instance.AtMaxEnergy)
		{
			this.nextEnergyAt = global::EnergyController.instance.nextEnergyAt;
			base.InvokeRepeating("UpdateTimeUntilNextEnergy", 0f, 1f);
		}
	}

	private void UpdateTimeUntilNextEnergy()
	{
		// Only the Minutes and Seconds components are used, so hours are dropped and minutes are
		// not padded. A span of 1 min 5 s shows "1:05".
		TimeSpan timeSpan = this.nextEnergyAt - global::GameModel.instance.GetCurrentTime();
		this.next.Text = string.Concat(new string[]
		{
			timeSpan.Minutes.ToString(),
			":",
			timeSpan.Seconds.ToString("00")
		});
	}

	private void BuyPressedDownHandler(tk2dButton button)
	{
		this.pressed = true;
		string text = global::LocalizationModel.instance.GetLocalizedString("RECHARGE_CONFIRMATION");
		// [XXX] receives the amount and [YYY] the currency name, matching the cost preview chosen
		// in Start.
		if (global::EnergyController.instance.energyPack > 0)
		{
			text = global::GHTool.ReplaceStringInString(text, "[XXX]", "1");
			text = global::GHTool.ReplaceStringInString(text, "[YYY]", global::LocalizationModel.instance.GetLocalizedString("ENERGY_PACKS"));
		}
		else
		{
			text = global::GHTool.ReplaceStringInString(text, "[XXX]", ServerVarsModel.refillEnergyDiamondCost.ToString());
			text = global::GHTool.ReplaceStringInString(text, "[YYY]", global::LocalizationModel.instance.GetLocalizedString("DIAMOND"));
		}
		global::PanelModel.instance.CreateConfirmationPanel(delegate(global::PanelScript iPanelScript)
		{
			// The pack count is checked again at confirmation time, so the refill method follows
			// the packs held when the player confirms, not when the button was pressed.
			if (global::EnergyController.instance.energyPack > 0)
			{
				global::EnergyController.instance.RefillEnergyWithPack();
			}
			else
			{
				global::EnergyController.instance.RefillEnergyWithDiamond();
			}
		}, null, null, global::LocalizationModel.instance.GetLocalizedString("RECHARGE_NOW"), text);
	}
}
