/*
 * Drives one monster slot in the shop. SetMonsterID stores the monster and the hatch flag, then
 * SetUpMonsterButton reads the monster's info from MonsterShopModel and its selection state from
 * MonsterShopPanel. From these it sets the selection box, level label, locked tint, icon layers
 * and upgrade arrow. Start subscribes to the shop model's update event and OnDestroy removes that
 * subscription. Each update re-runs the setup, except on hatch buttons, which keep what was set
 * when the ID was assigned.
 */
using UnityEngine;
using System;

public class MonsterShopButton : MonoBehaviour 
{	
	// sprite stuff
	public float lockedAlpha = 0.5f;
	public float lockedBlack = 0.5f;
	public GameObject levelBox;
	public GameObject selectionBox;
	public GameObject upgradeArrow;
    public tk2dSprite monsterIcon0;
    public tk2dSprite monsterIcon1;
    public tk2dSprite monsterIcon2;
	
	// monster
	public MonsterID buttonMonsterID {get; private set;}
	/// <summary>
	/// When true, SetLevel shows an untinted icon with no level box at any level, and model updates
	/// do not refresh this button.
	/// </summary>
	private bool hatchButton;
	private DateTime endUpgradeTime;
	
	void Start()
	{
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
        MonsterShopModel.instance.monsterUpdateDelegate += MonsterIDUpdateHandler;
	}
	
	void OnDestroy()
	{
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
        MonsterShopModel.instance.monsterUpdateDelegate -= MonsterIDUpdateHandler;
	}

	/// <summary>
	/// Same as passing false, so the button is treated as a normal, non-hatch slot.
	/// </summary>
	public void SetMonsterID(MonsterID buttonID)
	{
		SetMonsterID(buttonID, false);
	}

	public void SetMonsterID(MonsterID buttonID, bool hatchButton)
	{
		this.hatchButton = hatchButton;
		buttonMonsterID = buttonID;
		
		SetUpMonsterButton();
	}
	
	/// <summary>
	/// A level of zero or below means the monster is not owned, so the icon is dimmed and the level
	/// box hidden. A level of 3 instead gives a white icon and a level box reading "3".
	/// </summary>
	public void SetLevel(int level)
	{
        if (hatchButton)
        {
            SetMonsterHatch();
        }
        else if (level <= 0)
        {
            SetMonsterLocked();
        }
        else
        {
            SetMonsterUnlocked();
            if (levelBox != null)
            {
                SpriteText spriteText = levelBox.GetComponentInChildren<SpriteText>();
                if (spriteText != null)
                {
                    spriteText.Text = level.ToString();
                }
            }
        }
	}

    /// <summary>
    /// Each icon gets the sprite named by the monster ID plus a digit from 0 to 2. If an icon
    /// reference is missing, the method stops at that icon and raises an alert in test mode.
    /// Earlier icons then keep their new sprite ids but their visibility is left unchanged.
    /// Evolution n shows icons 0 through n. Evolution values outside 0 to 2 leave visibility as it
    /// was.
    /// </summary>
    public void SetImage(MonsterInfo buttonMonsterInfo) {
        if (monsterIcon0 != null)
            monsterIcon0.spriteId = monsterIcon0.GetSpriteIdByName(buttonMonsterID.ToString() + "0");
        else {
            if (GameModel.isTestMode)
                PanelModel.instance.CreateAlertPanel("Crashing BUG!! at MonsterShopButton.cs's SetImage", "Ask Alex & Sam about this.");
            return;
        }

        if (monsterIcon1 != null)
            monsterIcon1.spriteId = monsterIcon1.GetSpriteIdByName(buttonMonsterID.ToString() + "1");
        else {
            if (GameModel.isTestMode)
                PanelModel.instance.CreateAlertPanel("Crashing BUG!! at MonsterShopButton.cs's SetImage", "Ask Alex & Sam about this.");
            return;
        }

        if (monsterIcon2 != null)
            monsterIcon2.spriteId = monsterIcon2.GetSpriteIdByName(buttonMonsterID.ToString() + "2");
        else {
            if (GameModel.isTestMode)
                PanelModel.instance.CreateAlertPanel("Crashing BUG!! at MonsterShopButton.cs's SetImage", "Ask Alex & Sam about this.");
            return;
        }

        if (buttonMonsterInfo.Evolution == 0) {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(false);
            monsterIcon2.gameObject.SetActive(false);
        } else if (buttonMonsterInfo.Evolution == 1) {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(true);
            monsterIcon2.gameObject.SetActive(false);
        } else if (buttonMonsterInfo.Evolution == 2) {
            monsterIcon0.gameObject.SetActive(true);
            monsterIcon1.gameObject.SetActive(true);
            monsterIcon2.gameObject.SetActive(true);
        }
    }
	
	/// <summary>
	/// Only the first icon is tinted; icons 1 and 2 keep their colour.
	/// </summary>
	public void SetMonsterLocked()
	{
		if (monsterIcon0 != null)
		{
			Color color = monsterIcon0.color;
			color.a = lockedAlpha;
			color.r = lockedBlack;
			color.g = lockedBlack;
			color.b = lockedBlack;
			
			monsterIcon0.color = color;
		}
		
		if (levelBox != null)
		{
			levelBox.SetActive(false);
		}
	}
	
	public void SetMonsterUnlocked()
	{
		if (monsterIcon0 != null)
		{
			monsterIcon0.color = Color.white;
		}
		
		if (levelBox != null)
		{
			levelBox.SetActive(true);
		}
	}
	
	/// <summary>
	/// Reuses the white unlocked tint, then hides the level box that SetMonsterUnlocked has just
	/// shown.
	/// </summary>
	public void SetMonsterHatch()
	{
		SetMonsterUnlocked();
		
		if(levelBox)
		{
			levelBox.SetActive(false);
		}
	}
	
	public void SetUpMonsterButton()
	{
		// With no monster the slot is only dimmed, and the selection box and arrow are left as
		// they were.
		if (buttonMonsterID == MonsterID.none)
		{
			SetMonsterLocked();
		}
		else
		{
			if (MonsterShopPanel.instance.isMonsterSelected(buttonMonsterID))
			{
				SelectMonster();
			}
			else
			{
				UnselectMonster();
			}

			MonsterInfo monsterInfo = MonsterShopModel.instance.GetMonsterInfo(buttonMonsterID);
			if (monsterInfo != null)
			{
                int level = monsterInfo.Level;
				
				SetLevel(level);
				SetImage(monsterInfo);

				// The arrow needs a monster that is owned and below max level. Its upgrade unlock
				// level must not be -1 and must not exceed the shop level, and the shop must not
				// be busy. At the current evolution's level cap, the gem check for the evolve cost
				// must also pass.
				if(monsterInfo.Level != monsterInfo.maxLevel && // 최고 레벨이 아니고,
                   monsterInfo.CurrentUpgradeUnlockLevel <= MonsterShopModel.instance.Level &&	// 이 몬스터가 해금됐고,
                   monsterInfo.CurrentUpgradeUnlockLevel != -1 && // 아직 Lock이 안걸렸고,
                   monsterInfo.Level != 0 && // 레벨이 0이 아니고 (보유중)
				   upgradeArrow != null && //화살표가 있으며,
				   !MonsterShopModel.instance.Busy &&
				   (monsterInfo.Level != monsterInfo.CurrentEvolutionMaxLevel || RingShopModel.instance.CheckGemCost(monsterInfo.CurrentEvolveCost)))
				{           
					upgradeArrow.SetActive(true);
					SetUpgradeSprite();
				}
				else
				{
					if (upgradeArrow != null)
						upgradeArrow.SetActive(false);
				}
			}
			else
			{
				// Monster가 없을 때
                SetLevel(0);
			}
		}
	}
	
	private void SetUpgradeSprite()
	{
		tk2dSprite sprite = upgradeArrow.gameObject.GetComponent<tk2dSprite>();
		if (sprite != null)
		{
			MonsterInfo monsterInfo = MonsterShopModel.instance.GetMonsterInfo(buttonMonsterID);
			if (monsterInfo != null)
			{
				// At the evolution cap with evolutions still left, the arrow switches to the
				// evolve sprite and its pulse is stopped and started again. In every other case it
				// shows the upgrade sprite with the pulse stopped.
				if (monsterInfo.Level == monsterInfo.CurrentEvolutionMaxLevel && monsterInfo.Evolution < MonsterInfo.MaxEvolution)
				{
					sprite.spriteId = sprite.GetSpriteIdByName("evolveArrow");

                    PulsateScript pulsateScript = upgradeArrow.gameObject.GetComponent<PulsateScript>();
                    if (pulsateScript != null)
                    {
                        pulsateScript.StopPulsate();
                        pulsateScript.StartPulsate();
                    }
				}
				else
				{
					sprite.spriteId = sprite.GetSpriteIdByName("upgradeArrow");

                    PulsateScript pulsateScript = upgradeArrow.gameObject.GetComponent<PulsateScript>();
                    if (pulsateScript != null)
                    {
                        pulsateScript.StopPulsate();
                    }
				}
			}
		}
	}

	public void SelectMonster()
	{
		if (selectionBox != null)
		{
			selectionBox.SetActive(true);
		}
	}
	
	public void UnselectMonster()
	{
		if (selectionBox != null)
		{
			selectionBox.SetActive(false);
		}
	}
		
	void MonsterIDUpdateHandler()
	{
        if (!hatchButton)
        {
            SetUpMonsterButton();
        }
	}
	
	// Language
	void UpdateLanguage()
	{
	}
}
