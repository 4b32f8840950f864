/*
 * An alert panel that reports a bandit attack on a map stage along with gold and bean amounts; its
 * confirm button centres the map camera on that stage after the base handler runs.
 */
using UnityEngine;

public class ThiefAlertPanelScript : AlertPanelScript
{

    public int stageID;

    public SpriteText goldAmount;
    public SpriteText beanAmount;

    public SpriteText description2;

    protected override void YesButtonHandler(tk2dButton iButton)
    {
        base.YesButtonHandler(iButton);
        Map.instance.CenterCameraToStage(stageID, 1f);
    }

    /// <summary>
    /// Stores the stage for YesButtonHandler, shows the amounts as "x 120", and then calls
    /// UpdateLanguage to set fonts and localized text.
    /// </summary>
    public void InitalizePanel(int stageID, int gold, int beans)
    {
        this.stageID = stageID;

        goldAmount.Text = "x "+gold;
        beanAmount.Text = "x "+beans;

        UpdateLanguage();
    }

    protected override void UpdateLanguage()
    {
        LocalizationModel A = LocalizationModel.instance;
        A.SetFont(title, LocalizationModel.GHFont.BayformanceBlue, false);
        A.SetFontThiefAlertDesc(description, LocalizationModel.GHFont.ConsolasGrey, false);
        A.SetFontThiefAlertDesc(description2, LocalizationModel.GHFont.ConsolasGrey, false);
        A.SetFont(yesButtonText, LocalizationModel.GHFont.BayformanceShadow, false);

        // The title and the upper-cased button label are fitted with GHTool.SizeTextToMaxWidth,
        // each with its own limit.
        GHTool.SizeTextToMaxWidth(title,A.GetLocalizedString("BANDITS_ATTACKED"),18);
        description.Text = A.GetLocalizedString("BANDITS_ATTACKED_DESC1");
        description2.Text = A.GetLocalizedString("BANDITS_ATTACKED_DESC2");
        GHTool.SizeTextToMaxWidth(yesButtonText, A.GetLocalizedString("BANDITS_SHOW").ToUpper(), 7);

    }
}
