/*
 * Draws a progress bar for current against max. The inner bar's x scale is set to their ratio, and
 * the label reads current/max.
 */
using UnityEngine;

public class AchievementBar : MonoBehaviour
{
    public GameObject barInside;
    public SpriteText barText;

    private int currentCurrency = 0;
    private int maxCurrency = 0;

    private static float MIN_CURRENCY_ANIMATION = 4f;

    private static float TOTAL_ANIMATION_TIME = .2f;
    private static float DELAY_PER_INCREMENT = 0.02f;
    private static float TOTAL_INCREMENTS = TOTAL_ANIMATION_TIME / DELAY_PER_INCREMENT;

    private void Start()
    {

    }

    public void SetCurrencyBar(int currentCurrency, int maxCurrency)
    {
        this.currentCurrency = currentCurrency;
        this.maxCurrency = maxCurrency;

        // 3 of 4 gives 0.75. SetSlider clamps the ratio to 0..1, so 5 of 4 shows a full bar.
        float percent = (float)this.currentCurrency / (float)this.maxCurrency;
        SetSlider(percent);
        barText.Text = this.currentCurrency.ToString() + "/" + this.maxCurrency.ToString();
    }

    private void SetSlider(float iPercent){
        float maxSlider = 1.0f;
        float sliderStep = maxSlider * iPercent;
        
        float minSlider = 0.0f;
        if (sliderStep < minSlider)
        {
            sliderStep = minSlider;
        }
        if (sliderStep > maxSlider)
        {
            sliderStep = maxSlider;
        }
        barInside.transform.localScale = new Vector3(sliderStep, 1f, 1f);
    }
}
