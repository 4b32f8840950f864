/*
 * Displays a currency amount as a scaled bar plus text and animates changes. Decreases apply at
 * once through a short counting animation. Increases are held back: the target is stored, and
 * PulseAndIncrementCurrency, called as icons arrive, moves the shown value toward it step by step.
 * Update jumps to the target when the wait time runs out. An energy bar at zero shows a countdown
 * to the next energy instead of the number.
 */
using UnityEngine;
using System.Collections;

public class CurrencyBar : MonoBehaviour {
	/// <summary>
	/// Longest time an increase waits for icon pulses before Update applies it directly.
	/// </summary>
	private const float TARGET_CURRENCY_MAX_WAIT_TIME = 20f;
	/// <summary>
	/// After each pulse the remaining wait shrinks to this, so the final value lands soon after the
	/// last icon.
	/// </summary>
	private const float TARGET_CURRENCY_AFTER_PULSE_WAIT_TIME = 0.5f;

	public GameObject exclamationMark;
	public GameObject barInside;
	public SpriteText barText;
	public GameObject iconSprite;
	public bool incrementCurrencyAnimationOnly = false;
	public bool energyBar = false;
	
	protected int currentCurrency = 0;
	protected int maxCurrency = 0;
	
	private bool isWaitingUpdate = false;
	private int targetCurrency = 0;
	/// <summary>
	/// The full pending increase, divided among the icons in PulseAndIncrementCurrency.
	/// </summary>
	private int incrementDifference = 0;
	private int currencyAt = 0;
	private float targetCurrencyWaitTime = 0;
	
	public float minimumCurrencyForAnimation = 4;
	public float totalAnimationTime = 0.2f;
	public float timePerIncrement = 0.02f;
	
	void Update() {
		if (isWaitingUpdate) {
			targetCurrencyWaitTime -= Time.deltaTime;
			
			if (targetCurrencyWaitTime <= 0) {
				UpdateCurrencyBarNow(targetCurrency, maxCurrency);
				isWaitingUpdate = false;
			}
		}
	}
	
	/// <summary>
	/// Sets the value without animation; the slider is left untouched when the maximum is 0 or
	/// less, so there is no division by zero.
	/// </summary>
	public void SetCurrencyBar(int currentCurrency, int maxCurrency) {		
		this.currentCurrency = currentCurrency;
		this.maxCurrency = maxCurrency;
		
		float percent = 0;
		if (maxCurrency > 0) {
			percent = ((float)this.currentCurrency / (float)this.maxCurrency);		
			SetSlider(percent);	
		}
		if(barText != null) {
			barText.Text = this.currentCurrency.ToString();
		}
		if(energyBar && currentCurrency == 0) {
			StartCoroutine(SetTimeTextDelay());
		}
	}
	
	/// <summary>
	/// Refreshes the countdown every second by starting itself again, and stops once the bar is no
	/// longer an energy bar at zero.
	/// </summary>
	IEnumerator SetTimeTextDelay() {
		if (energyBar && currentCurrency == 0) {
			SetTimeText();
			yield return new WaitForSeconds(1f);
			StartCoroutine(SetTimeTextDelay());
		}
	}
	
	public void UpdateCurrencyBar(int newCurrentCurrency, int newMaxCurrency) {
		maxCurrency = newMaxCurrency;
		// When the object is inactive only the maximum is stored, and the shown value stays as it
		// was.
		if (gameObject.activeInHierarchy) {
			if (newCurrentCurrency <= currentCurrency) {
				//Immediate update
				isWaitingUpdate = false;
				UpdateCurrencyBarNow(newCurrentCurrency, newMaxCurrency);
			}
			else {
				//Increment one by one
				targetCurrency = newCurrentCurrency;
				// Stepping starts from the shown value: a bar going from 100 to 150 with 5 icons
				// gains 10 per pulse.
				currencyAt = currentCurrency;
				incrementDifference = targetCurrency - currencyAt;
				targetCurrencyWaitTime = TARGET_CURRENCY_MAX_WAIT_TIME;				
				isWaitingUpdate = true;
			}
		}
	}
	
	public virtual void UpdateCurrencyBarNow(int newCurrentCurrency, int newMaxCurrency) {
		maxCurrency = newMaxCurrency;
		// Started and stopped by name, because Unity's StopCoroutine(string) only stops coroutines
		// started with the string form; a newer update cancels an animation still running.
		StopCoroutine("WaitAndUpdateCurrency");
		StartCoroutine("WaitAndUpdateCurrency", newCurrentCurrency);
	}
	
	IEnumerator WaitAndUpdateCurrency(int newCurrentCurrency) {
		// The step count is totalAnimationTime divided by timePerIncrement, truncated to an int.
		int totalIncrements = (int)(totalAnimationTime / timePerIncrement);
		
		float incrementPerDelay = (float)(newCurrentCurrency - currentCurrency) / (float)totalIncrements;
		float updatedCurrency = currentCurrency;
		
		// Animates only when the change reaches minimumCurrencyForAnimation; with
		// incrementCurrencyAnimationOnly set, only increases of that size animate, and decreases
		// jump straight to the value.
		if (!incrementCurrencyAnimationOnly && Mathf.Abs(newCurrentCurrency - currentCurrency) >= minimumCurrencyForAnimation ||
		    incrementCurrencyAnimationOnly && (newCurrentCurrency - currentCurrency) >= minimumCurrencyForAnimation) {
			
			for (int i = 0; i < totalIncrements; i++) {
				updatedCurrency += incrementPerDelay;
				SetCurrencyBar((int)updatedCurrency, maxCurrency);		
				yield return new WaitForSeconds(timePerIncrement);
			}
		}
		
		// Always ends on the exact target, which covers rounding in the float steps and the case
		// with no animation.
		SetCurrencyBar(newCurrentCurrency, maxCurrency);					
	}
	
	void SetSlider(float iPercent) {
		// Bar should never exceed the maximum.
		float maxSize = 1f;
		float size = maxSize * iPercent;
		float minSize = 0f;
		if(size < minSize)size = minSize;
		if(size > maxSize)size = maxSize;

		// Fill is shown by scaling the inner bar along x between 0 and 1.
		barInside.transform.localScale = new Vector3(size,1f,1f);
		if (exclamationMark != null) {
			// The exclamation mark appears at or above full and hides below it, and is toggled
			// only when its state has to change.
			if (iPercent >= 1 && !exclamationMark.activeSelf) {
				exclamationMark.SetActive(true);
			}
			else if (iPercent < 1 && exclamationMark.activeSelf) {
				exclamationMark.SetActive(false);
			} 
		}
	}
	
	void SetTimeText() {
		if (energyBar && currentCurrency == 0){
			System.DateTime nextEnergy = EnergyController.instance.nextEnergyAt;
			System.TimeSpan remaining = nextEnergy - GameModel.instance.GetCurrentTime();
			if (remaining.TotalMilliseconds > 0) {
				// Formats minutes and zero-padded seconds, so 3 minutes 7 seconds shows as 3:07.
				string minute = remaining.Minutes.ToString() + ":";
				if (remaining.Seconds < 10){
					minute = minute + "0";
				}
				minute = minute + remaining.Seconds.ToString();
				if(barText != null) {
					barText.Text = minute;
				}
			}
		}
	}

	public void PulseAndIncrementCurrency(float iconCount) {
		PulseIcon();
		
		// Only moves the value while an increase is pending; otherwise the call just pulses the
		// icon.
		if (isWaitingUpdate) {
			int extraCurrency = Mathf.RoundToInt(incrementDifference / iconCount);
			currencyAt += extraCurrency;
			currencyAt = Mathf.Min(currencyAt, targetCurrency);
			targetCurrencyWaitTime = TARGET_CURRENCY_AFTER_PULSE_WAIT_TIME;
			UpdateCurrencyBarNow(currencyAt, maxCurrency);			
		}
	}
	
	public void PulseIcon() {
		// Restarting by name stops an earlier pulse, so repeated calls do not run overlapping
		// scale animations.
		StopCoroutine("PulseIconHelper");
		StartCoroutine("PulseIconHelper");
	}
	
	IEnumerator PulseIconHelper() {
		Vector3 SCALE_UP = new Vector3(1.2f, 1.2f, 1.2f);
		Vector3 SCALE_ORIGINAL = new Vector3(1f,1f,1f);
		
		float DUR_UP = 0.1f;
		float DUR_ORIGINAL = 0.1f;
		float DUR_WAIT = 0.25f;
		
		GHTool.ScaleTo(iconSprite, SCALE_UP, DUR_UP);
		yield return new WaitForSeconds(DUR_UP + 0.005f);
		GHTool.ScaleTo(iconSprite, SCALE_ORIGINAL, DUR_ORIGINAL);
		yield return new WaitForSeconds(DUR_ORIGINAL + 0.005f);
		yield return new WaitForSeconds(DUR_WAIT);
	}
}
