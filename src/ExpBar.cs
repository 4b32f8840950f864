/*
 * Experience bar that extends CurrencyBar with a level-up sequence. A change of maximum after the
 * first one is treated as a level-up: the bar is shown full, a sound and the PlayerModel level
 * delegate fire, and a coroutine pulses a "level up" label and white flash before applying the new
 * values and level text. Any other update passes straight to the base bar and refreshes the level
 * label.
 */
using UnityEngine;
using System.Collections;

public class ExpBar : CurrencyBar {
	
	public SpriteText LevelText;
	public SpriteText LevelUpText;
	public GameObject LevelUpPSPrefab;
	public tk2dSprite LevelUpWhiteFlash;
	private float levelUpTextMaxSize = 0.7f;
	private float levelUpTextMinSize = 0.55f;
	private float levelUpScaleWaitTime = 0.0012f;
	
	public override void UpdateCurrencyBarNow (int newCurrentCurrency, int newMaxCurrency)
	{
		// maxCurrency 0 means no maximum has been set yet, so the first update never plays a
		// level-up. Example: max 500 becoming 800 with 50 current first shows 500/500, then 50/800
		// after the animation.
		if(maxCurrency != newMaxCurrency && maxCurrency != 0){
			base.UpdateCurrencyBarNow (maxCurrency, maxCurrency);
			SoundController.instance.PlaySound(SoundEnum.BuildingUpgrade);
			// The new values are applied only at the end of DoLevelUpAnim, not here.
			StartCoroutine(DoLevelUpAnim(newCurrentCurrency, newMaxCurrency));
			
			if(PlayerModel.instance.levelUpdateDelegate != null){
				PlayerModel.instance.levelUpdateDelegate(true);
			}
		}else{
			base.UpdateCurrencyBarNow (newCurrentCurrency, newMaxCurrency);
			
			LevelText.Text = "Lv. " + PlayerModel.instance.playerLevel.ToString();
		}
	}
	
	private IEnumerator DoLevelUpAnim(int newCurrentCurrency, int newMaxCurrency){                         
		if(LevelUpPSPrefab != null){
			Instantiate(LevelUpPSPrefab);
		}
		
		if(LevelUpText != null){
			LocalizationModel.instance.SetFont(LevelUpText, LocalizationModel.GHFont.ConsolasGrey);
			LevelUpText.Text = LocalizationModel.instance.GetLocalizedString("LEVEL_UP");
			LevelUpText.SetColor(new Color(1, 1, 1, 1));
			// Five passes scale the text between 0.55 and 0.7 in 0.01 steps, alternating grow and
			// shrink and ending on a grow; the flash alpha follows (size - 0.55) / 0.15, so it
			// reaches 1 at 0.7.
			for(float i = levelUpTextMinSize; i <= levelUpTextMaxSize; i+=0.01f)
			{
				LevelUpText.SetCharacterSize(i);
				LevelUpWhiteFlash.color = new Color(1,1,1,(i-levelUpTextMinSize)/(levelUpTextMaxSize-levelUpTextMinSize));
				// The 0.0012 s wait is shorter than a normal frame, so each size step lasts about
				// one frame.
				yield return new WaitForSeconds(levelUpScaleWaitTime);
			}
			
			for(float i = levelUpTextMaxSize; i >= levelUpTextMinSize; i-=0.01f)
			{
				LevelUpText.SetCharacterSize(i);
				LevelUpWhiteFlash.color = new Color(1,1,1,(i-levelUpTextMinSize)/(levelUpTextMaxSize-levelUpTextMinSize));
				yield return new WaitForSeconds(levelUpScaleWaitTime);
			}
			for(float i = levelUpTextMinSize; i <= levelUpTextMaxSize; i+=0.01f)
			{
				LevelUpText.SetCharacterSize(i);
				LevelUpWhiteFlash.color = new Color(1,1,1,(i-levelUpTextMinSize)/(levelUpTextMaxSize-levelUpTextMinSize));
				yield return new WaitForSeconds(levelUpScaleWaitTime);
			}
			
			for(float i = levelUpTextMaxSize; i >= levelUpTextMinSize; i-=0.01f)
			{
				LevelUpText.SetCharacterSize(i);
				LevelUpWhiteFlash.color = new Color(1,1,1,(i-levelUpTextMinSize)/(levelUpTextMaxSize-levelUpTextMinSize));
				yield return new WaitForSeconds(levelUpScaleWaitTime);
			}
			for(float i = levelUpTextMinSize; i <= levelUpTextMaxSize; i+=0.01f)
			{
				LevelUpText.SetCharacterSize(i);
				LevelUpWhiteFlash.color = new Color(1,1,1,(i-levelUpTextMinSize)/(levelUpTextMaxSize-levelUpTextMinSize));
				yield return new WaitForSeconds(levelUpScaleWaitTime);
			}
			yield return new WaitForSeconds(0.5f);
			// Hides the label and resets its size so the next level-up starts from the minimum.
			LevelUpText.SetColor(new Color(1,1,1,0));
			LevelUpText.SetCharacterSize(levelUpTextMinSize);
		}
		
		LevelText.Text = "Lv. " + PlayerModel.instance.playerLevel.ToString();
		LevelUpWhiteFlash.color = new Color(1,1,1,0);

		// Applies the values deferred when the level-up began.
		base.UpdateCurrencyBarNow(newCurrentCurrency, newMaxCurrency);
	}
}
