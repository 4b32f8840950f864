/*
 * Fills a stat detail bubble with a localized title and explanation. The texts describe conquer
 * points below 1500 league points and league points from 1500 up.
 */
using UnityEngine;

public class CPDetailBubbleScript : StatDetailBubbleScript {
		public SpriteText title;
		public SpriteText text;
		// Use this for initialization
		void Start () {
				LocalizationModel.instance.SetFont (this.title, LocalizationModel.GHFont.BayformanceBlue);
				LocalizationModel.instance.SetFont (this.text, LocalizationModel.GHFont.ConsolasGrey);
				// At exactly 1500 points the league texts are used.
				if (PlayerModel.instance.leaguePoints < 1500) {
						this.title.Text = LocalizationModel.instance.GetLocalizedString ("CONQUER_POINTS");
						this.text.Text = LocalizationModel.instance.GetLocalizedString ("BUBBLE_CAMPAIGN");
				} else {
						this.title.Text = LocalizationModel.instance.GetLocalizedString ("LEAGUE_POINTS");
						this.text.Text = LocalizationModel.instance.GetLocalizedString ("BUBBLE_LEAGUE");
				}
		
		
		}
	
}
