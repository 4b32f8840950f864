/*
 * Shows the weapon currently selected for one weapon type: its icon, its display damage, and, when
 * rings add damage, a "+N" label placed just right of the damage text. SetWeaponBox picks the type
 * and fills the box. Changes to weapon selection or rings rerun it for the stored type, and
 * language changes rewrite the category label.
 */
using UnityEngine;

public class WeaponStatBox : MonoBehaviour {

    /// <summary>
    /// Only SetWeaponBox changes these. Until it runs, the type holds the enum's default value.
    /// </summary>
    public WeaponType boxWeaponType { get; private set; }
    public WeaponID boxWeaponID { get; private set; }
    public SpriteText weaponText;
    public SpriteText attackValue;
    public SpriteText RingBonus;
    public tk2dSprite weaponSprite;
    /// <summary>
    /// Gap left between the end of the damage text and the bonus label.
    /// </summary>
    public float textOffset = 0.2f;
    // Use this for initialization
	void Start () {
        // All three subscriptions are removed again in OnDestroy.
        LocalizationModel.languageChangedDelegate += UpdateLanguage;
        WeaponShopModel.instance.weaponIDUpdateDelegate += WeaponIDUpdateHandler;
        RingShopModel.instance.playerRingsUpdateDelegate += PlayerRingsUpdateHandler;
	}

    void OnDestroy()
    {
        WeaponShopModel.instance.weaponIDUpdateDelegate -= WeaponIDUpdateHandler;
        RingShopModel.instance.playerRingsUpdateDelegate -= PlayerRingsUpdateHandler;
        LocalizationModel.languageChangedDelegate -= UpdateLanguage;
    }

    public void SetWeaponBox(WeaponType boxWeaponType)
    {
        this.boxWeaponType = boxWeaponType;
        boxWeaponID = WeaponShopModel.instance.GetSelectedWeapon(this.boxWeaponType);
        // With nothing selected for the type, the icon and numbers keep their old values; only the
        // category label is refreshed.
        if (boxWeaponID != WeaponID.None)
        {
            if (weaponSprite != null)
            {
                // The icon sprite is looked up as "Weapon" + enum name + "Icon".
                int selectedSpriteID = weaponSprite.GetSpriteIdByName("Weapon" + boxWeaponID.ToString() + "Icon");
                weaponSprite.spriteId = selectedSpriteID;
            }
            WeaponInfo boxWeaponInfo = WeaponShopModel.instance.GetWeaponInfo(boxWeaponID);
            if (boxWeaponInfo != null)
            {
                
                attackValue.Text = boxWeaponInfo.CurrentDisplayDamage.ToString();
                int bonus = GetRingStatBonus(boxWeaponInfo);
                // A bonus that truncates to 0 hides the label.
                if (bonus == 0)
                {
                    RingBonus.gameObject.SetActive(false);
                } else
                {
                    
                    // Example: damage text at local x 1.0 with width 0.6 and offset 0.2 puts the
                    // bonus at x 1.8.
                    float attackValueWidth = attackValue.TotalWidth + textOffset;
                    float newXVal = attackValue.gameObject.transform.localPosition.x + attackValueWidth;
                    RingBonus.gameObject.transform.localPosition = new Vector3(newXVal, RingBonus.gameObject.transform.localPosition.y, RingBonus.gameObject.transform.localPosition.z);
                    RingBonus.gameObject.SetActive(true);
                    RingBonus.Text = "+" + bonus;
                }
            }
        }
        UpdateLanguage();

    }

    /// <summary>
    /// Picks the ring stat that matches the box type, multiplies its bonus by the current display
    /// damage and truncates toward zero. For example, if GetRingBonus returned 0.1, damage 25 would
    /// give 2.5, shown as 2. A type with no branch gives 0.
    /// </summary>
    int GetRingStatBonus(WeaponInfo boxWeaponInfo)
    {
        float bonusAmount = 0;
        if (boxWeaponType == WeaponType.MeleeBoost)
        {
            bonusAmount = PlayerModel.instance.GetRingBonus(RingStatType.MeleeBoostDamage) * boxWeaponInfo.CurrentDisplayDamage;
        } else if (boxWeaponType == WeaponType.Special)
        {
            bonusAmount = PlayerModel.instance.GetRingBonus(RingStatType.SpecialDamage) * boxWeaponInfo.CurrentDisplayDamage;
        } else if (boxWeaponType == WeaponType.StrongProjectile)
        {
            bonusAmount = PlayerModel.instance.GetRingBonus(RingStatType.StrongProjectileDamage) * boxWeaponInfo.CurrentDisplayDamage;
        } else if (boxWeaponType == WeaponType.Trap)
        {
            bonusAmount = PlayerModel.instance.GetRingBonus(RingStatType.TrapDamage) * boxWeaponInfo.CurrentDisplayDamage;
        } else if (boxWeaponType == WeaponType.WeakProjectile)
        {
            bonusAmount = PlayerModel.instance.GetRingBonus(RingStatType.WeakProjectileDamage) * boxWeaponInfo.CurrentDisplayDamage;
        }
        return (int)bonusAmount;
    }

    void WeaponIDUpdateHandler()
    {
        // Rebuilds with the stored type so the box follows a new selection for the same type.
        SetWeaponBox(boxWeaponType);
    }

    void PlayerRingsUpdateHandler()
    {
        // Ring changes change the bonus, so the whole box is rebuilt.
        SetWeaponBox(boxWeaponType);
    }

    void UpdateLanguage()
    {
        LocalizationModel thisLoc = LocalizationModel.instance;
        if (weaponText != null)
        {
            thisLoc.SetFontWeaponStat(weaponText, LocalizationModel.GHFont.ConsolasGrey, false);
            // The label key is "WEAPON_CATEGORY_" plus the type's enum name.
            weaponText.Text = thisLoc.GetLocalizedString("WEAPON_CATEGORY_" + boxWeaponType.ToString());
        }
    }
}
