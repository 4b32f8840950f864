/*
 * Shows one academy stat as an icon, a localized name, the current value and a ring bonus.
 * SetAcademyBox sets the type and rebuilds the whole box. It runs again on ring changes and on
 * updates for the same type, while a language change redoes only the name.
 */
using UnityEngine;

public class AcademyStatBox : MonoBehaviour
{

    public SpriteText academyText;
    public SpriteText academyValue;
    public SpriteText RingBonus;

    public tk2dSprite academyIcon;

    public AcademyType boxAcademyType { get; private set;}

    public float textOffset = 0.15f;

    private void Start()
    {
        LocalizationModel.languageChangedDelegate += UpdateLanguage;
        AcademyModel.academyTypeUpdateDelegate += AcademyTypeUpdateHandler;
        RingShopModel.instance.playerRingsUpdateDelegate += PlayerRingsUpdateHandler;
    }

    void OnDestroy()
    {
        LocalizationModel.languageChangedDelegate -= UpdateLanguage;
        AcademyModel.academyTypeUpdateDelegate -= AcademyTypeUpdateHandler;
        RingShopModel.instance.playerRingsUpdateDelegate -= PlayerRingsUpdateHandler;
    }

    public void SetAcademyBox(AcademyType boxAcademyType)
    {
        this.boxAcademyType = boxAcademyType;
        if (academyIcon != null)
        {
            // The icon sprite name is built from the type, for example AcademyTopSpeedIcon.
            int spriteID = academyIcon.GetSpriteIdByName("Academy" + this.boxAcademyType.ToString() + "Icon");
            academyIcon.spriteId = spriteID;

        }

        AcademyInfo academyInfo = AcademyModel.instance.GetAcademyInfo(this.boxAcademyType);
        if (academyInfo != null)
        {
            academyValue.Text = academyInfo.CurrentStat.ToString();
            // These two types hold fractions, so 0.15 displays as +15%.
            if (academyInfo.academyType == AcademyType.EnergyRechargeBonus || academyInfo.academyType == AcademyType.StarMultiplier)
            {
                academyValue.Text = "+" + (academyInfo.CurrentStat * 100f).ToString() + "%";
            } else
            {
                academyValue.Text = academyInfo.CurrentStat.ToString();
            }

            // A non-zero bonus is placed right after the value text, at the value's x plus its
            // width plus textOffset; a zero bonus hides it.
            int ringBonus = GetRingStatBonus(academyInfo);
            
            if (ringBonus != 0)
            {

            
                float offsetAmount = academyValue.TotalWidth + textOffset;
                float RingOffset = academyValue.gameObject.transform.localPosition.x + offsetAmount;
                RingBonus.gameObject.transform.localPosition = new Vector3(RingOffset,
                                                                           RingBonus.gameObject.transform.localPosition.y,
                                                                           RingBonus.gameObject.transform.localPosition.z);

                RingBonus.gameObject.SetActive(true);
                if (academyInfo.academyType == AcademyType.EnergyRechargeBonus || academyInfo.academyType == AcademyType.StarMultiplier)
                {
                    RingBonus.Text = "+" + ringBonus.ToString() + "%";
                } else
                {
                    RingBonus.Text = "+" + ringBonus;
                }
            } else
            {
                RingBonus.gameObject.SetActive(false);
            }
        }

        UpdateLanguage();
    }

    /// <summary>
    /// Ring bonus in display units, truncated toward zero: a 0.1 multiplier on a stat of 45 gives
    /// 4. StarMultiplier shows the multiplier as a percent. EnergyRechargeBonus has no branch and
    /// returns 0, so its bonus stays hidden.
    /// </summary>
    private int GetRingStatBonus(AcademyInfo boxAcademyInfo)
    {
        float ringBonusFloat = 0f;
        if (boxAcademyType == AcademyType.Acceleration)
        {
            ringBonusFloat = PlayerModel.instance.GetRingBonus(RingStatType.Acceleration) * (float)boxAcademyInfo.CurrentStat;
        } else if (boxAcademyType == AcademyType.Defense)
        {
            ringBonusFloat = PlayerModel.instance.GetRingBonus(RingStatType.Defence) * (float)boxAcademyInfo.CurrentStat;
        } else if (boxAcademyType == AcademyType.StarMultiplier)
        {
            ringBonusFloat = PlayerModel.instance.GetRingBonus(RingStatType.StarCollection) * 100f;
            
        } else if (boxAcademyType == AcademyType.TopSpeed)
        {
            ringBonusFloat = PlayerModel.instance.GetRingBonus(RingStatType.TopSpeed) * (float)boxAcademyInfo.CurrentStat;
        }
        return (int)ringBonusFloat;
    }

    /// <summary>
    /// Updates for other types are ignored.
    /// </summary>
    public void AcademyTypeUpdateHandler(AcademyType updatedAcademyType)
    {
        if (updatedAcademyType == boxAcademyType)
        {
            SetAcademyBox(boxAcademyType);
        }
    }

    private void PlayerRingsUpdateHandler()
    {
        SetAcademyBox(boxAcademyType);
    }

    private void UpdateLanguage()
    {
        LocalizationModel lm = LocalizationModel.instance;

        if (academyText != null)
        {
            lm.SetFontAcademyStats(academyText, LocalizationModel.GHFont.ConsolasGrey, false);
            academyText.Text = LocalizationModel.instance.GetLocalizedString("ACADEMY_TITLE_" + boxAcademyType.ToString());
        }
    }
}
