/*
 * Fills in the name and value text of one stat. The name font is always reset, but if either
 * argument is null, both texts are left as they were.
 */
using UnityEngine;

public class RingStatContainer : MonoBehaviour 
{
    public SpriteText statNameText;
    public SpriteText statValueText;
    
    public void SetText(string statName, string statValue)
    {
        LocalizationModel.instance.SetFont(statNameText, LocalizationModel.GHFont.ConsolasGrey, false);

        if (statName != null && statValue != null)
        {
            statNameText.Text = statName;
            statValueText.Text = statValue;
        }
    }
}
