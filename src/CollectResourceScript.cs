/*
 * Plays the pop-up shown when resources are collected. DoCollectAnimation reveals the sprite with
 * the amount, starts a two-second fade that also moves the object upward, plays two sounds and
 * spawns flying icons over time. Update advances the fade each frame and, when time runs out,
 * restores the original position and hides the sprite again. ShowResource ignores changes while a
 * fade is running.
 */
using UnityEngine;
using System.Collections;

public class CollectResourceScript : MonoBehaviour {
	
	public tk2dSprite resourceSprite;
	public SpriteText resourceText;
	/// <summary>
	/// Total local upward drift over one fade; DoColorChange spreads it over the whole duration.
	/// </summary>
	float moveUp = 0.7f;
	/// <summary>
	/// Fraction of the duration during which the color changes; with 0.5 and a 2 second fade, the
	/// color holds for the first second and fades in the second.
	/// </summary>
	public float fadeTimePortation = 0.5f;

	Color currentColor;
	Color endColor = Color.white;
	Color deltaColor;
	bool isFading = false;
	float timeLeft;
	float deltaMoveUp;
	float fadeStartTime;
	bool isShowing = true;
	Vector3 originalPos;
		
	string bubbleSprite;
	string floatSprite;

	public GameObject FlyingIconPrefab;

	// Use this for initialization
	void Start () {
		ShowResource(false);
		originalPos = transform.localPosition;
		resourceText.Text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(isFading) 
		{
			// The color only changes once the remaining time drops below fadeStartTime, the final
			// fadeTimePortation share of the duration.
			if(timeLeft < fadeStartTime)
			{
				currentColor += deltaColor * Time.deltaTime;
			}
			
			transform.localPosition += new Vector3(0, deltaMoveUp * Time.deltaTime, 0);
			timeLeft -= Time.deltaTime;
			transform.position += Vector3.up * Time.deltaTime;
			
			if(timeLeft <= 0) 
			{
				// isFading must be cleared before ShowResource(false), which does nothing while a
				// fade is running.
				isFading = false;
				currentColor = endColor;
				transform.localPosition = originalPos;
				ShowResource(false);
			}
			
			resourceSprite.color = currentColor;
			resourceText.Color = currentColor;
		}
	}
	
	public void DoCollectAnimation(int iAmount)
	{
		// Called before DoFading, so ShowResource still sees isFading as false; during an earlier
		// fade the show request is ignored.
		ShowResource(true);
		resourceText.Text = iAmount.ToString();
		DoFading(2);
		SoundController.instance.PlaySound(SoundEnum.GoldWoodFlyingToBars2);
		SoundController.instance.PlaySound(SoundEnum.Jingle);

		if (FlyingIconPrefab != null)
		{
			int count = GetNumberOfFlyingIcons(iAmount);
			StartCoroutine(DoFlyingIconsAnim(count));
		}
	}
	
	/// <summary>
	/// Only writes the number, and only in test mode; it neither shows the sprite nor starts a
	/// fade.
	/// </summary>
	public void ShowTestResourceAmount(int iAmount)
	{
		if(GameModel.isTestMode)
		{
			resourceText.Color = Color.white;
			resourceText.Text = iAmount.ToString();
		}
	}

	IEnumerator DoFlyingIconsAnim(int count)
	{
		Vector3 hudPos = transform.position + HUD.instance.hudCamera.transform.position ;
		Transform mainCamTransform = MainCameraScript.instance.camera.transform;

		// Icons are spaced so that the whole batch starts within about one second, whatever the
		// count.
		float delay = 1.0f / count;

		for (int i = 0; i < count; i++)
		{
			GameObject flyingIcon = Instantiate(FlyingIconPrefab) as GameObject;
			FlyingResourceIconScript script = flyingIcon.GetComponent<FlyingResourceIconScript>();
			Vector3 pos = (hudPos - mainCamTransform.position);
			pos.z = -0.5f;
			script.Initialize(pos, count);

			yield return new WaitForSeconds(delay);
		}
		yield break;
	}

	int GetNumberOfFlyingIcons(int i)
	{
		// Grows with the order of magnitude of the amount: 50 gives 3, 100 gives 5, 1000 gives 10,
		// and small amounts get at least 1.
		return Mathf.Max(1, Mathf.FloorToInt(5.0f * (Mathf.Log10(i) - 1)));
	}

	public void ShowResource(bool iShow)
	{
		if(iShow != isShowing && !isFading)
		{
			isShowing = iShow;
			resourceSprite.gameObject.SetActive(iShow);
			resourceSprite.color = new Color(1f, 1f, 1f, 1f);
		}
	}
	
	void DoFading(float iDuration)
	{
		DoColorChange(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), iDuration);	
	}
	
	public void DoColorChange(Color iStartingColor, Color iEndColor, float iTotalDuration)
	{
		transform.localPosition = originalPos;
		
		endColor = iEndColor;
		currentColor = iStartingColor;
		// Per-second color step over the fading part only: white going from alpha 1 to 0 over 2
		// seconds with a portion of 0.5 changes alpha by -1 per second, and the drift is 0.7 / 2 =
		// 0.35 units per second.
		deltaColor = (iEndColor - iStartingColor) / (iTotalDuration * fadeTimePortation);		
		fadeStartTime = iTotalDuration * fadeTimePortation; 
		deltaMoveUp = moveUp / iTotalDuration;
		
		isFading = true;
		timeLeft = iTotalDuration;
	}

}
