/*
 * Drives the energy-pack progress box, where 100 parts make one pack. Initialize shows a static
 * state; DoPartsRewardsAnimation runs as a coroutine that fills the bar toward 100%, and on
 * reaching it awards one pack, opens the earned-pack panel and refills from zero with the
 * carried-over parts. The pending "+N%" label counts down and fades, and only at the very end are
 * the new parts stored in EnergyController.
 */
using UnityEngine;
using System.Collections;

public class EnergyPackRewardBoxScript : MonoBehaviour
{
	public SpriteText energyPartsText;
	
	public tk2dSprite chestSprite;
	public tk2dSlicedSprite barSprite;
	public SpriteText percentText;

	public ParticleSystem barFilledPS;
	
	/// <summary>
	/// Parts per pack; every percentage in this class is parts / 100 * 100.
	/// </summary>
	private int partsToUnlockPack = 100;
	/// <summary>
	/// The sliced sprite's height is the unfilled remainder, barHeight * (1 - progress): 40 parts
	/// gives 260 - 0.4 * 260 = 156.
	/// </summary>
	private float barHeight = 260;
	
	public void Initialize(int totalParts, int currentEnergyParts)
	{		
		// Restores full alpha, since the reward animation ends by fading this label to zero.
		UnityEngine.Color textColor = energyPartsText.color;
		textColor.a = 1;
		energyPartsText.SetColor(textColor);
		
		// Example: totalParts 35 shows "+35%"; the cast truncates rather than rounds.
		energyPartsText.Text = "+" + ((int)(((float)totalParts/(float)partsToUnlockPack)*100)) + "%";
		percentText.Text = (((float)currentEnergyParts/(float)partsToUnlockPack)*100).ToString("0") + "%";
		
		float percent = (float)currentEnergyParts / (float)partsToUnlockPack;

		barSprite.dimensions = new Vector2(barSprite.dimensions.x, barHeight - percent*barHeight);
	}
	
	public IEnumerator DoPartsRewardsAnimation(int partsAtStart, int partsAtEnd, int totalParts)
	{
		Initialize(totalParts, partsAtStart);
		int totalPartsPercent = (int)((((float)totalParts/(float)partsToUnlockPack))*100);
		
		// partsInNextWrap stays -1 when no pack is completed; that sentinel is what the >= 0 check
		// below tests.
		int partsWithinWrap = 0;
		int partsInNextWrap = -1;
		// Reaching exactly 100 takes the else branch, so it counts as completing a pack. Example:
		// start 80, total 35, end 15 gives 20 parts within the wrap and 15 in the next.
		if(partsAtStart + totalParts < partsToUnlockPack)
		{
			partsWithinWrap = totalParts;
		}
		else
		{
			// At most one wrap is handled, so one call awards at most one pack.
			partsWithinWrap = partsToUnlockPack - partsAtStart;
			partsInNextWrap = partsAtEnd;
		}
		
		
		float timer = 0;
		
		//Up to 100%
		float animTime = 1.35f;
		int partsWithinWrapPercent = (int)((((float)partsWithinWrap/(float)partsToUnlockPack))*100);
		// Over 1.35 s the bar grows from partsAtStart by partsWithinWrap while "+N%" drops by the
		// same share: with the example above, from "+35%" toward "+15%".
		while(timer <= animTime)
		{
			float percent = (float)(partsAtStart + (timer/animTime)*partsWithinWrap) / partsToUnlockPack;
			barSprite.dimensions = new Vector2(barSprite.dimensions.x, barHeight - percent*barHeight);
			
			energyPartsText.Text = "+" + (totalPartsPercent - (int)((timer/animTime)*partsWithinWrapPercent)) + "%";
			percentText.Text = (((float)(partsAtStart + (timer/animTime)*partsWithinWrap)/(float)partsToUnlockPack)*100).ToString("0") + "%";
			
			timer += Time.deltaTime;
			yield return null;
		}
		
		//ensure the sizes are at 100% added
		float endpercent = ((float)partsAtStart+(float)partsWithinWrap)/(float)partsToUnlockPack;
		barSprite.dimensions = new Vector2(barSprite.dimensions.x, barHeight - endpercent*barHeight);
		percentText.Text = ((((float)partsAtStart+(float)partsWithinWrap)/(float)partsToUnlockPack)*100).ToString("0") + "%";

		energyPartsText.Text = "+" + 0 + "%";
		
		//Chest opens
		
		int partsInNextWrapPercent = (int)((((float)partsInNextWrap/(float)partsToUnlockPack))*100);
		energyPartsText.Text = "+" + partsInNextWrapPercent + "%";
		// True only in the wrap branch, where a full pack has been reached.
		if(partsInNextWrap >= 0)
		{
			percentText.Text = "100%";
			
			barFilledPS.Play();
			// The pack is granted and its panel opened before the refill animation, during the 0.8
			// s pause.
			PanelModel.instance.CreateEnergyPackEarnedPanel();
			EnergyController.instance.AddEnergyPacks(1);
			yield return new WaitForSeconds(0.8f);
			
			timer = 0;
			// Refills from 0 to partsInNextWrap over the same 1.35 s, counting "+N%" down to zero.
			while(timer <= animTime)
			{
				float percent = (timer/animTime)*partsInNextWrap / partsToUnlockPack;
				barSprite.dimensions = new Vector2(barSprite.dimensions.x, barHeight - percent*barHeight);
				
				energyPartsText.Text = "+" + (int)(((animTime-timer)/animTime)*partsInNextWrapPercent) + "%";
				percentText.Text = (((float)partsInNextWrap/(float)partsToUnlockPack)*100).ToString("0") + "%";
				
				timer+= Time.deltaTime;
				yield return null;
			}
			
			endpercent = ((float)partsInNextWrap)/(float)partsToUnlockPack;
			barSprite.dimensions = new Vector2(barSprite.dimensions.x, barHeight - endpercent*barHeight);
			percentText.Text = (((float)partsInNextWrap/(float)partsToUnlockPack)*100).ToString("0") + "%";
			yield return null;
		}
		
		energyPartsText.Text = "+" + 0 + "%";
		
		// Fades the "+N%" label to transparent over 1 s, then forces alpha 0 in case the last
		// frame stopped short.
		timer = 0;
		animTime = 1.0f;
		while(timer <= animTime)
		{
			Color newColour = energyPartsText.color;			
			newColour.a = (animTime - timer)/animTime;
			energyPartsText.SetColor(newColour);
			timer += Time.deltaTime;
			yield return null;
		}
		Color newCol = energyPartsText.color;
		newCol.a = 0;
		energyPartsText.SetColor(newCol);
		
		// Stored parts are committed only after every animation step has finished, so stopping the
		// coroutine early leaves them unchanged.
		EnergyController.instance.UpdateEnergyPackParts(partsAtEnd);
	}
	
	private void DoFlyingIconsAnim()
	{
		// Spawns the flying energy-pack icon at the bar-filled particle system's position.
		Vector3 spawnPos = barFilledPS.gameObject.transform.position
			+ HUD.instance.hudCamera.transform.position;

		Transform cameraTransform = MainCameraScript.instance.camera.transform;

		GameObject flyingResoucePrefab = Instantiate(Resources.Load(
			"Prefabs/HUD/FlyingEnergyPackPrefab")) as GameObject;
		FlyingResourceIconScript flyingScript = flyingResoucePrefab.GetComponent<FlyingResourceIconScript>();
		Vector3 dirToCamera = spawnPos - cameraTransform.position;
		dirToCamera.z = -0.11f;
		flyingScript.Initialize(barFilledPS.gameObject.transform.position);
	}
}
