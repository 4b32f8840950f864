using System;
using UnityEngine;

/// <summary>
/// A buy, upgrade, instant or speed-up button showing what it costs: gold and wood with the
/// upgrade time, or diamonds. The panel that made it hooks up its tk2dButton.
/// </summary>
public class PurchaseButtonScript : MonoBehaviour
{
	public SpriteText buttonText;
	public SpriteText goldText;
	public SpriteText beanText;
	public SpriteText timeText;
	public SpriteText diamondText;
	public tk2dSprite buttonSprite;

	public float greyAlpha = 0.43f;
	public float greyBlack = 0.4375f;

	/// <summary>
	/// An upgrade: gold and wood cost, and the upgrade time in minutes.
	/// </summary>
	public void SetGoldBeanUpgradeCount(Currency iCost, float iDurationMinutes)
	{
		SetButtonText("PURCHASE_BUTTON_TYPE_Upgrade");
		goldText.Text = iCost.Gold.ToString();
		beanText.Text = iCost.Beans.ToString();
		timeText.Text = GHTool.ShowTimeSpan(TimeSpan.FromMinutes(iDurationMinutes));
	}

	/// <summary>
	/// A purchase: gold and wood cost, nothing to wait for.
	/// </summary>
	public void SetGoldBeanPurchaseCount(Currency iCost)
	{
		SetButtonText("PURCHASE_BUTTON_TYPE_Buy");
		goldText.Text = iCost.Gold.ToString();
		beanText.Text = iCost.Beans.ToString();
		timeText.Text = string.Empty;
	}

	public void SetDiamondInstantCount(int iDiamonds)
	{
		SetButtonText("INSTANT_UPGRADE");
		diamondText.Text = iDiamonds.ToString();
	}

	public void SetDiamondSpeedUpCount(int iDiamonds)
	{
		SetButtonText("SPEED_UP");
		diamondText.Text = iDiamonds.ToString();
	}

	/// <summary>
	/// Shows the button as locked; it can still be pressed, and the model then says why it cannot
	/// go ahead.
	/// </summary>
	public void GreyOut()
	{
		Color grey = new Color(greyBlack, greyBlack, greyBlack, greyAlpha);
		buttonSprite.color = grey;
		buttonText.SetColor(grey);
		goldText.SetColor(grey);
		beanText.SetColor(grey);
		timeText.SetColor(grey);
		diamondText.SetColor(grey);
	}

	private void SetButtonText(string iKey)
	{
		LocalizationModel.instance.SetFont(buttonText, LocalizationModel.GHFont.BayformanceShadow, false);
		GHTool.SizeTextToMaxWidth(buttonText, LocalizationModel.instance.GetLocalizedString(iKey), 4f);
	}
}
