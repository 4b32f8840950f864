/*
 * Fills the wood detail bubble with localized labels and values taken from MonsterShopModel.
 * Values shown are the capacity, the number of owned monsters, the per-monster hourly rate and the
 * rounded hourly total.
 */
using UnityEngine;

public class WoodDetailBubbleScript : GoldDetailBubbleScript 
{
	protected override void Start()
	{
		SetFont();
		
		LocalizationModel.instance.SetFontWoodBubbleLabel(capacityLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFontWoodBubbleLabel(countLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFontWoodBubbleLabel(rateLabel, LocalizationModel.GHFont.ConsolasGrey);
		LocalizationModel.instance.SetFontWoodBubbleLabel(totalLabel, LocalizationModel.GHFont.ConsolasGrey);
		
		titalLabel.Text=LocalizationModel.instance.GetLocalizedString("WOOD");
		capacityLabel.Text=LocalizationModel.instance.GetLocalizedString("CAPACITY")+" :";
		countLabel.Text=LocalizationModel.instance.GetLocalizedString("MONSTERS_OWNED")+" :";
		rateLabel.Text=LocalizationModel.instance.GetLocalizedString("HARVEST_RATE")+" :";
		totalLabel.Text=LocalizationModel.instance.GetLocalizedString("TOTAL_WOOD")+" :";
		
		int ownedMonsterCount=MonsterShopModel.instance.GetOwnedMonsterCount();
		float beanPerHour=MonsterShopModel.instance.GetBeanPerHour();
		
		capacity.Text=MonsterShopModel.instance.CurrentBeanCapacity.ToString();
		count.Text=ownedMonsterCount.ToString();
		// The per-monster rate is the hourly total divided by the monster count, with one decimal;
		// 0 monsters shows 0.0 instead of dividing by zero. Example: 20 per hour with 3 monsters
		// gives "6.7".
		rate.Text=GHTool.ReplaceStringInString(LocalizationModel.instance.GetLocalizedString("PER_HOUR"), "[XXX]", (ownedMonsterCount>0 ? beanPerHour/ownedMonsterCount : 0f).ToString("F1"));
		// The total is rounded to a whole number before being put into the "[XXX]" placeholder.
		total.Text=GHTool.ReplaceStringInString(LocalizationModel.instance.GetLocalizedString("PER_HOUR"), "[XXX]", Mathf.RoundToInt(beanPerHour).ToString());
	}
}
