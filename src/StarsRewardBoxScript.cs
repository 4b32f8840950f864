/*
 * Animates a star-reward progress bar: a bar sprite scaled in x against barWidth, a star counter,
 * and a "current/required" label, where the required count comes from PlayerModel's rollover chest
 * threshold. DoStarRewardsAnimation first calls Initialize for the starting state, then fills the
 * bar over 1.35 seconds. If the stars reach the threshold, it plays the filled effect, refills the
 * bar from zero with the overflow, and opens the treasure chest panel. After that it waits until
 * UnlockLoop is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StarsRewardBoxScript : MonoBehaviour
{
	public GameObject starCountContainer;
	public SpriteText starCountText;
	public tk2dSprite chestSprite;
	public tk2dSprite barSprite;
	public tk2dButton barButton;
	public SpriteText barText;
	public ParticleSystem barFilledPS;
	public TreasureChestPanel treasureChestPanel;
	public float barWidth = 180f;

	private bool lockLoop;

	/// <summary>
	/// The button is given the HUD camera as its view camera; each press toggles the numeric bar
	/// label on or off.
	/// </summary>
	void Start()
	{
		if (barButton != null)
		{
			barButton.viewCamera = HUD.instance.hudCamera;
			barButton.ButtonPressedEvent += HandleBarButtonPressedEvent;
		}
	}

	void HandleBarButtonPressedEvent(tk2dButton source)
	{
		if (barText.gameObject.activeInHierarchy)
		{
			barText.gameObject.SetActive(false);
		}
		else
		{
			barText.gameObject.SetActive(true);
		}
	}

	public void Initialize(int totalStars, int currentStars)
	{
		starCountContainer.SetActive(true);

		Color storedColor = starCountText.color;
		storedColor.a = 1f; // makes text visible
		starCountText.SetColor(storedColor);
		starCountText.Text = "0";

		// The "00#" format pads to at least three digits, so 7 of 50 shows "007/50" and, with the
		// default barWidth, the bar is 7/50*180 = 25.2 wide.
		barText.Text = currentStars.ToString("00#") + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest();

		float percent = (float)currentStars / PlayerModel.instance.GetRolloverStarsRequiredForChest();
		barSprite.scale = new Vector3(percent*barWidth, barSprite.scale.y, 1f);
	}

	public IEnumerator DoStarRewardsAnimation(int starsAtStart, int starsAtEnd, int totalStars, List<object> rewardGemsList)
	{
		Initialize(totalStars, starsAtStart);

		int starsWithinWrap=0;
		int starsInNextWrap=0;
		// This splits the gain at the chest threshold. With 50 required, 40 at start and 25
		// gained, starsWithinWrap is 10 to finish this bar, and starsInNextWrap takes starsAtEnd
		// (15 here) for the refill.
		if (starsAtStart + totalStars < PlayerModel.instance.GetRolloverStarsRequiredForChest())
		{
			starsWithinWrap = totalStars;
		}
		else
		{
			starsWithinWrap = PlayerModel.instance.GetRolloverStarsRequiredForChest() - starsAtStart;
			starsInNextWrap = starsAtEnd;
		}

		// animate first bar using bar scale and counter
		float timer =  0f;
		float animTime = 1.35f;
		while(timer <= animTime)
		{
			float percent = (starsAtStart+(timer/animTime)*starsWithinWrap)/PlayerModel.instance.GetRolloverStarsRequiredForChest();
			barSprite.scale = new Vector3(percent*barWidth, barSprite.scale.y, 1f);
			starCountText.Text = string.Empty + (int)((timer/animTime)*starsWithinWrap);
			barText.Text = (starsAtStart+(int)((timer/animTime)*starsWithinWrap)).ToString("00#") + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest();
			timer += Time.deltaTime;
			yield return null;
		}

		// The loop exits on a frame where timer has already passed animTime, so the exact end
		// values are written here; the counter then shows the full totalStars rather than only the
		// part within this bar.
		float endpercent = ((float) starsAtStart + (float) starsWithinWrap) / PlayerModel.instance.GetRolloverStarsRequiredForChest();
		barSprite.scale = new Vector3(endpercent*barWidth, barSprite.scale.y, 1f);
		barText.Text = (starsAtStart+(int)((float) starsWithinWrap)).ToString("00#") + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest();
		starCountText.Text = ("" + totalStars + "");

		// animate second bar using bar scale and counter, if any
		if(starsAtStart + totalStars >= PlayerModel.instance.GetRolloverStarsRequiredForChest())
		{
			barText.Text = "" + PlayerModel.instance.GetRolloverStarsRequiredForChest() + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest() + "";
			barFilledPS.Play();
			yield return new WaitForSeconds(.45f);
			timer =  0f;

			while(timer <= animTime)
			{
				float percent = ((timer/animTime)*starsInNextWrap)/PlayerModel.instance.GetRolloverStarsRequiredForChest();
				barSprite.scale = new Vector3(percent*barWidth, barSprite.scale.y, 1f);
				barText.Text = ((int)((timer/animTime)*starsInNextWrap)).ToString("00#") + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest();
				timer += Time.deltaTime;
				yield return null;
			}
			
			endpercent = (float) starsInNextWrap / (float)PlayerModel.instance.GetRolloverStarsRequiredForChest();
			barSprite.scale = new Vector3(endpercent*barWidth, barSprite.scale.y, 1f);
			barText.Text = ((int) ((float) starsInNextWrap)).ToString("00#") + "/" + PlayerModel.instance.GetRolloverStarsRequiredForChest();

			yield return null;

			// delay final end value by some time
			timer = 0f;
			while(timer <= animTime)
			{
				timer += Time.deltaTime;
				yield return null;
			}

			treasureChestPanel.ShowTreasurePanel(this, rewardGemsList);
			// This yields every frame until UnlockLoop sets lockLoop to false; without that call
			// the coroutine never finishes.
			lockLoop = true;
			while(lockLoop)
			{
				yield return null;
			}
		}
	}

	public void UnlockLoop()
	{
		lockLoop = false;
	}
}
