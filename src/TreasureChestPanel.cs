using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chest that opens when the star bar fills: it shows the gems the server gave for it and,
/// when closed, lets the star reward animation that opened it finish.
/// </summary>
public class TreasureChestPanel : MonoBehaviour
{
	public GameObject panel;
	public tk2dSprite chestSprite;
	public SpriteText titleText;
	public SpriteText rewardText;
	public tk2dSprite gemIcon;
	public tk2dButton closeButton;

	private StarsRewardBoxScript rewardBox;

	void Awake()
	{
		panel.SetActive(false);
	}

	void Start()
	{
		closeButton.viewCamera = HUD.instance.hudCamera;
		closeButton.ButtonPressedEvent += CloseButtonHandler;
	}

	void OnDestroy()
	{
		closeButton.ButtonPressedEvent -= CloseButtonHandler;
	}

	/// <summary>
	/// Each reward gem is named "&lt;lowercase color&gt;_&lt;level&gt;", as the server names gems
	/// (for example "red_2"). The icon shows the first gem; the text lists them all.
	/// </summary>
	public void ShowTreasurePanel(StarsRewardBoxScript iRewardBox, List<object> iRewardGems)
	{
		rewardBox = iRewardBox;
		panel.SetActive(true);

		LocalizationModel.instance.SetFont(titleText, LocalizationModel.GHFont.BayformanceBlue);
		LocalizationModel.instance.SetFont(rewardText, LocalizationModel.GHFont.ConsolasGrey);
		titleText.Text = LocalizationModel.instance.GetLocalizedString("TREASURE_CHEST");

		string rewards = string.Empty;
		gemIcon.gameObject.SetActive(false);
		if (iRewardGems != null)
		{
			foreach (object rewardGem in iRewardGems)
			{
				string[] gemParts = rewardGem.ToString().Split('_');
				foreach (GemColor color in System.Enum.GetValues(typeof(GemColor)))
				{
					if (color.ToString().ToLowerInvariant() != gemParts[0]) continue;

					if (!gemIcon.gameObject.activeSelf)
					{
						gemIcon.gameObject.SetActive(true);
						gemIcon.SetSprite("Gem" + color.ToString() + gemParts[1] + "Icon");
					}
					if (rewards.Length > 0) rewards += "\n";
					rewards += LocalizationModel.GetRingColorString(color) + " " + LocalizationModel.instance.GetLocalizedString("GEM") + " Lv." + gemParts[1];
				}
			}
		}
		rewardText.Text = rewards;

		SoundController.instance.PlaySound(SoundEnum.Jingle);
	}

	private void CloseButtonHandler(tk2dButton iButton)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		panel.SetActive(false);

		if (rewardBox != null)
		{
			rewardBox.UnlockLoop();
			rewardBox = null;
		}
	}
}
