using UnityEngine;

/// <summary>
/// Detail bubble of the gold bar: the vault's capacity, the gold waiting in it, the rate it fills
/// at and the player's gold. WoodDetailBubbleScript reuses the layout for wood.
/// </summary>
public class GoldDetailBubbleScript : StatDetailBubbleScript
{
	public SpriteText titalLabel;
	public SpriteText capacityLabel;
	public SpriteText countLabel;
	public SpriteText rateLabel;
	public SpriteText totalLabel;

	public SpriteText capacity;
	public SpriteText count;
	public SpriteText rate;
	public SpriteText total;

	protected virtual void Start()
	{
		SetFont();

		LocalizationModel.instance.SetFont(capacityLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFont(countLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFont(rateLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFont(totalLabel, LocalizationModel.GHFont.ConsolasGrey);

		titalLabel.Text = LocalizationModel.instance.GetLocalizedString("GOLD");
		capacityLabel.Text = LocalizationModel.instance.GetLocalizedString("CAPACITY") + " :";
		countLabel.Text = LocalizationModel.instance.GetLocalizedString("GOLD_IN_VAULT") + " :";
		rateLabel.Text = LocalizationModel.instance.GetLocalizedString("HARVEST_RATE") + " :";
		totalLabel.Text = LocalizationModel.instance.GetLocalizedString("TOTAL_GOLD") + " :";

		capacity.Text = GoldVaultModel.instance.CurrentGoldCapacity.ToString();
		count.Text = GoldVaultModel.instance.vaultGold.ToString();
		rate.Text = GHTool.ReplaceStringInString(LocalizationModel.instance.GetLocalizedString("PER_HOUR"), "[XXX]", Mathf.RoundToInt(GoldVaultModel.instance.GetGoldPerHour()).ToString());
		total.Text = PlayerModel.instance.playerCurrency.Gold.ToString();
	}

	/// <summary>
	/// Fonts of the title and the figures; each bubble sets its labels' fonts itself.
	/// </summary>
	protected void SetFont()
	{
		LocalizationModel.instance.SetFont(titalLabel, LocalizationModel.GHFont.BayformanceBlue);
		LocalizationModel.instance.SetFont(capacity, LocalizationModel.GHFont.Cooper, true);
		LocalizationModel.instance.SetFont(count, LocalizationModel.GHFont.Cooper, true);
		LocalizationModel.instance.SetFont(rate, LocalizationModel.GHFont.Cooper, true);
		LocalizationModel.instance.SetFont(total, LocalizationModel.GHFont.Cooper, true);
	}
}
