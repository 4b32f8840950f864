/*
 * Shows the panel announcing a finished energy pack. InitPanel localizes its texts, wires the
 * collect button to the HUD camera, shows the panel and starts an endless glow pulse. Pressing
 * collect plays two sounds, launches a flying energy-pack icon from the glow's position and closes
 * the panel.
 */
using UnityEngine;
using System.Collections;

public class EnergyPackEarnedPanelScript : PanelScript
{
	public tk2dSprite glowSprite;
	public tk2dButton collectButton;
	public SpriteText collectButtonText;
	public SpriteText descriptionText1;
	public SpriteText descriptionText2;
	
	public void InitPanel()
	{
		LocalizationModel.instance.SetFont(descriptionText1, LocalizationModel.GHFont.ConsolasWhiteOutline);
		descriptionText1.Text = LocalizationModel.instance.GetLocalizedString("ENERGY_PACK_EARNED_DESC_1");	
		LocalizationModel.instance.SetFont(descriptionText2, LocalizationModel.GHFont.ConsolasWhiteOutline);		
		descriptionText2.Text = LocalizationModel.instance.GetLocalizedString("ENERGY_PACK_EARNED_DESC_2");	
		LocalizationModel.instance.SetFont(collectButtonText, LocalizationModel.GHFont.BayformanceShadow);
		GHTool.SizeTextToMaxWidth(collectButtonText, 
			LocalizationModel.instance.GetLocalizedString("COLLECT"), 3.5f);
		// The handler is added here on each InitPanel call, so calling it twice on one panel would
		// run the collect logic twice per press.
		collectButton.ButtonPressedEvent += CollectButtonClicked;
		// Button hits are tested against the HUD camera that draws this panel.
		collectButton.viewCamera = HUD.instance.hudCamera;
		Show();
		StartCoroutine("PulsateGlow");
	}
	
	private IEnumerator PulsateGlow()
	{
		// Alpha rises and falls between 0.4 and about 1 in 0.05 steps every 0.05 s: 0.4 to 1.0
		// takes about 12 steps, so one full up-and-down cycle lasts roughly 1.2 s.
		bool increasing = true;
		Color newColor = new Color(1, 1, 1, 0.4f);
		glowSprite.color = newColor;
		while(true)
		{
			yield return new WaitForSeconds(0.05f);
			float newAlpha = newColor.a + (increasing ? 1f : -1f) 
				* 0.05f;
			newColor.a = newAlpha;
			// Direction flips once alpha reaches either bound; float steps may overshoot a bound
			// by one step before turning back.
			if(newColor.a >= 1)
			{
				increasing = false;	
			}
			else if(newColor.a <= 0.4f)
			{
				increasing = true;	
			}		
			glowSprite.color = newColor;	
		}
	}
	
	private void CollectButtonClicked(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		// The icon is spawned before Destroy so it can still read the glow sprite's position.
		DoFlyingIconsAnim();
		SoundController.instance.PlaySound(SoundEnum.Jingle);
		// Parameterless Destroy inherited from PanelScript closes this panel; the glow coroutine
		// runs on this object.
		Destroy();
	}
	
	private void DoFlyingIconsAnim()
	{
		GameObject flyingResoucePrefab = Instantiate(Resources.Load(
			"Prefabs/HUD/FlyingEnergyPackPrefab")) as GameObject;
		FlyingResourceIconScript flyingScript = flyingResoucePrefab.GetComponent<FlyingResourceIconScript>();
		Vector3 spawnPos = glowSprite.transform.position;
		// Offsets the spawn by -0.1 on z from the glow sprite.
		spawnPos.z -= 0.1f;
		// No icon count is passed, so on arrival the target bar only pulses and its value is not
		// incremented.
		flyingScript.Initialize(spawnPos);
	}
}
