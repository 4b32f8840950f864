/*
 * Builds the player stats town panel: ring buttons in fixed slots, one stat box per weapon type
 * and per listed academy stat, the selected monster's level, damage, ring damage bonus and
 * evolution icons, and the character icon and level. Start subscribes to model update delegates
 * and the language-change delegate, and OnDestroy removes the same handlers. LoadPanel rebuilds
 * the rings on every call but builds the other sections only while the panel is not yet loaded.
 * Later model updates refresh only their own section, and only once the panel is loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStatsPanel : TownPanel 
{	
	public SpriteText ringsTitle;
	public GameObject[] ringButtonSlots;
	public GameObject ringButtonPrefab;
	/// <summary>
	/// Filled from RingShopModel on each SetUpRings call; entry i is shown in ringButtonSlots[i].
	/// </summary>
	private Ring[] ringList;
	
	public SpriteText weaponTitle;
	public Transform[] weaponStatBoxes;
	public GameObject weaponStatBoxPrefab;
	
	public SpriteText academyTitle;
	public Transform[] academyStatBoxes;
	public GameObject academyStatBoxPrefab;

	public tk2dSprite monsterIcon0;
	public tk2dSprite monsterIcon1;
	public tk2dSprite monsterIcon2;
	public SpriteText monsterLevelText;
	public SpriteText damageText;
	public SpriteText damageValueText;
	public SpriteText damageRingBonusText;
	public tk2dSprite characterImage;
	public SpriteText characterName;
	public SpriteText characterLevel;
	
	public tk2dButton statsButton;
	
	
	/// <summary>
	/// Assigned in Awake, so it refers to the last panel of this type that woke.
	/// </summary>
	public static PlayerStatsPanel instance = null;

	/// <summary>
	/// Gap added after a label's rendered width when placing the next text to its right in
	/// SetUpMonsterStats.
	/// </summary>
	public float textOffset = 0.1f;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Every subscription made here has a matching removal in OnDestroy, so the models do not keep
	/// calling a destroyed panel.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		//create listener
		MonsterShopModel.instance.monsterUpdateDelegate += MonsterIDUpdateHandler;			
		PlayerCustomizationModel.characterCustomizationUpdateDelegate += CharacterCustomizationUpdateHandler;
		RingShopModel.instance.playerRingsUpdateDelegate += PlayerRingsUpdateHandler;		
		LocalizationModel.languageChangedDelegate += UpdateLanguage;
		
		if(statsButton != null)
		{
			// The button gets the HUD camera as its view camera before its press event is hooked
			// up.
			statsButton.viewCamera = HUD.instance.camera;
			statsButton.ButtonPressedEvent += StatButtonPressedHandler;
		}

		//update text values with localization
		UpdateLanguage();
	}
	
	private void OnDestroy()
	{
		MonsterShopModel.instance.monsterUpdateDelegate -= MonsterIDUpdateHandler;
		PlayerCustomizationModel.characterCustomizationUpdateDelegate -= CharacterCustomizationUpdateHandler;
		RingShopModel.instance.playerRingsUpdateDelegate -= PlayerRingsUpdateHandler;
		LocalizationModel.languageChangedDelegate -= UpdateLanguage;
	}

	public override void LoadPanel()
	{
		Debug.Log("loadingStatsPanel");
		
		// Runs before the loaded check, so ring buttons are rebuilt from current model data each
		// time the panel is loaded, even when the rest is kept.
		SetUpRings();
		
		if(loaded == true)
		{
			//already loaded previously, don't reload
			return;
		}

		//base load	
		base.LoadPanel();
		
		//update monster stats hub with correct monster
		SetUpAcademyStats();
		// These setup methods instantiate new boxes without removing earlier ones, so they depend
		// on the early return above to run only on the first load.
		SetUpWeaponStats();
		SetUpMonsterStats();
		SetUpCharacter();
		
		//update language with text values
		UpdateLanguage();
	}
	
	//set up ring info
	private void SetUpRings()
	{
		RemoveRings();
		ringsTitle.gameObject.SetActive(false);
		ringList = RingShopModel.instance.GetAllRings();
		if(ringButtonPrefab != null && ringButtonSlots != null)
		{
			for(int i = 0; i < ringList.Length; i++)
			{
				if(ringButtonSlots[i] != null)
				{
					GameObject tempRingButton = (GameObject)Object.Instantiate(ringButtonPrefab);
					tempRingButton.transform.position = ringButtonSlots[i].transform.position;
					tempRingButton.transform.parent = ringButtonSlots[i].transform;
				
					RingPanelButton tempRingButtonScript = tempRingButton.GetComponent<RingPanelButton>();
					tempRingButtonScript.InitializeRingButton(ringList[i], true);
					
					ringsTitle.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys every child under each non-null slot; Unity's Destroy takes effect at the end of
	/// the frame, so old and new buttons briefly coexist.
	/// </summary>
	private void RemoveRings()
	{
		if(ringButtonSlots != null)
		{
			for(int i = 0; i < ringButtonSlots.Length; i++)
			{
				if(ringButtonSlots[i] != null)
				{	
					foreach(Transform child in ringButtonSlots[i].transform)
					{
						Destroy(child.gameObject);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fills academy boxes in the listed order; ct moves to the next box only after a type is
	/// placed.
	/// </summary>
	private void SetUpAcademyStats()
	{
		List<AcademyType>statTypes = new List<AcademyType>(){AcademyType.TopSpeed,AcademyType.Acceleration,AcademyType.Defense,AcademyType.StarMultiplier,AcademyType.EnergyRechargeBonus};
		
		int ct = 0;
		foreach(AcademyType tempType in statTypes)
		{
			// With three boxes, for example, TopSpeed, Acceleration and Defense are shown and the
			// last two types are skipped.
			if(ct < academyStatBoxes.Length && tempType != AcademyType.None)
			{
				GameObject tempAcademyStatBox = (GameObject)Object.Instantiate(academyStatBoxPrefab);
				if(tempAcademyStatBox != null)
				{
					tempAcademyStatBox.transform.position = academyStatBoxes[ct].position;
					tempAcademyStatBox.transform.parent = academyStatBoxes[ct];
					
					AcademyStatBox academyStatBoxScript = tempAcademyStatBox.GetComponent<AcademyStatBox>();
					
					if(academyStatBoxScript != null)
					{
						academyStatBoxScript.SetAcademyBox(tempType);
					}
				}
				
				ct++;
			}
		}
	}
	
	/// <summary>
	/// Walks WeaponType values as returned by Enum.GetValues (sorted by underlying value) and stops
	/// placing boxes once every box slot is used.
	/// </summary>
	private void SetUpWeaponStats()
	{
		int ct = 0;
		foreach(WeaponType weapon in System.Enum.GetValues(typeof(WeaponType)))
		{
			if(ct < weaponStatBoxes.Length)
			{
				GameObject tempWeaponStatBox = (GameObject)Object.Instantiate(weaponStatBoxPrefab);
				if(tempWeaponStatBox != null)
				{
					tempWeaponStatBox.transform.position = weaponStatBoxes[ct].position;
					tempWeaponStatBox.transform.parent = weaponStatBoxes[ct];
					
					WeaponStatBox weaponStatBoxScript = tempWeaponStatBox.GetComponent<WeaponStatBox>();
					
					if(weaponStatBoxScript != null)
					{
						weaponStatBoxScript.SetWeaponBox(weapon);
					}
				}
				
				ct++;
			}
		}
	}
	
	/// <summary>
	/// If the selected monster has no info, returns and leaves the previous texts and icons as they
	/// were.
	/// </summary>
	private void SetUpMonsterStats()
	{
		//get monster lvl info
		MonsterInfo monsterInfo = MonsterShopModel.instance.GetMonsterInfo(MonsterShopModel.instance.selectedMonster);
		if(monsterInfo == null)
		{
			return;
		}
		else
		{
			monsterLevelText.Text = "Lv." + monsterInfo.Level.ToString();
			
			// Places the value right after the label: label at local x 1.0 with width 0.8 and
			// offset 0.1 puts the value at x 1.9.
			float damageTextStart = damageText.TotalWidth + textOffset;
			float damageOffsetValue = damageText.gameObject.transform.localPosition.x + damageTextStart;
			damageValueText.gameObject.transform.localPosition = new Vector3(damageOffsetValue, damageValueText.gameObject.transform.localPosition.y, damageValueText.gameObject.transform.localPosition.z);
			
			damageValueText.Text = monsterInfo.CurrentDisplayDamage.ToString();
			
			//ring bonus
			float damageValueStart = PlayerModel.instance.GetRingBonus(RingStatType.MonsterDamage);
			damageValueStart *= monsterInfo.CurrentDisplayDamage;
			// A zero bonus clears the bonus text so no "+0" is shown.
			if(damageValueStart != 0)
			{
				float damageRingTextStart = damageValueText.TotalWidth + textOffset;
				damageOffsetValue = damageValueText.gameObject.transform.localPosition.x + damageRingTextStart;
				damageRingBonusText.gameObject.transform.localPosition = new Vector3(damageOffsetValue, damageRingBonusText.gameObject.transform.localPosition.y, damageRingBonusText.gameObject.transform.localPosition.z);
				
				damageRingBonusText.Text = "+" + damageValueStart.ToString("F0");
			}
			else
			{
				damageRingBonusText.Text = string.Empty;
			}
			
			
			if(monsterIcon0 != null)
			{
				// Each icon's sprite name is the monster ID followed by its stage digit 0, 1 or 2.
				int tempMonsterSpriteId = monsterIcon0.GetSpriteIdByName(monsterInfo.monsterID.ToString() + "0");
				monsterIcon0.spriteId = tempMonsterSpriteId;
			}
			
			if(monsterIcon1 != null)
			{
				int tempMonsterSpriteId = monsterIcon1.GetSpriteIdByName(monsterInfo.monsterID.ToString() + "1");
				monsterIcon1.spriteId = tempMonsterSpriteId;
			}
			
			if(monsterIcon2 != null)
			{
				int tempMonsterSpriteId = monsterIcon2.GetSpriteIdByName(monsterInfo.monsterID.ToString() + "2");
				monsterIcon2.spriteId = tempMonsterSpriteId;
			}
			
			// Icons up to the current evolution stage are shown; an evolution value outside 0 to 2
			// leaves their visibility unchanged.
			if(monsterInfo.Evolution == 0)
			{
				monsterIcon0.gameObject.SetActive(true);
				monsterIcon1.gameObject.SetActive(false);
				monsterIcon2.gameObject.SetActive(false);
			}
			else if(monsterInfo.Evolution == 1)
			{
				monsterIcon0.gameObject.SetActive(true);
				monsterIcon1.gameObject.SetActive(true);
				monsterIcon2.gameObject.SetActive(false);
			}
			else if(monsterInfo.Evolution == 2)
			{
				monsterIcon0.gameObject.SetActive(true);
				monsterIcon1.gameObject.SetActive(true);
				monsterIcon2.gameObject.SetActive(true);
			}
		}
	}
	
	private void SetUpCharacter()
	{
		if(characterImage != null)
		{
			// The icon sprite is named after the current customization followed by "Icon".
			int tempCharacterSpriteId = characterImage.GetSpriteIdByName(PlayerCustomizationModel.instance.currentCharacterCustomization.ToString()+"Icon");
			characterImage.spriteId = tempCharacterSpriteId;
		}

		if(characterLevel != null)
		{
			characterLevel.Text = "Lv." + PlayerModel.instance.playerLevel.ToString();
		}
	}
	
	//info stats button on player info stats
	public void StatButtonPressedHandler(tk2dButton sender)
	{
		// Opens the info panel for the local player's own login name.
		PanelModel.instance.CreatePlayerInfoPanel(PlayerModel.instance.loginName);
	}
	
	private void MonsterIDUpdateHandler()
	{
		// Updates before the first load are ignored; LoadPanel later builds the section from
		// current model data.
		if(loaded == true)
		{
			SetUpMonsterStats();
		}
	}
	
	private void CharacterCustomizationUpdateHandler()
	{
		if(loaded == true)
		{
			SetUpCharacter();
			// Reloads the character name, which is looked up from currentCharacter rather than the
			// customization used for the icon.
			UpdateLanguage();
		}
	}

	private void PlayerRingsUpdateHandler()
	{
		if(loaded == true)
		{
			SetUpRings();
		}
	}

	//update language based on values
	private void UpdateLanguage()
	{
		LocalizationModel localModel = LocalizationModel.instance;
		// Fonts are set before texts on each call, so a language change can also switch fonts.
		localModel.SetFont(panelLabel,LocalizationModel.GHFont.BayformanceShadow);
		localModel.SetFont(ringsTitle,LocalizationModel.GHFont.BayformanceBlue);
		localModel.SetFont(weaponTitle,LocalizationModel.GHFont.BayformanceBlue);
		localModel.SetFont(academyTitle,LocalizationModel.GHFont.BayformanceBlue);
		localModel.SetFont(damageText,LocalizationModel.GHFont.ConsolasGrey);
		localModel.SetFont(characterName,LocalizationModel.GHFont.BayformanceShadow);

		panelLabel.Text = localModel.GetLocalizedString("BUILDING_TITLE_PlayerStats");
		
		ringsTitle.Text = localModel.GetLocalizedString("RINGS");
		weaponTitle.Text = localModel.GetLocalizedString("WEAPONS");
		// The academy title is upper-cased after lookup.
		academyTitle.Text = localModel.GetLocalizedString("BUILDING_TITLE_Academy").ToUpper();

		damageText.Text = localModel.GetLocalizedString("DAMAGE")+":";
		
		characterName.Text = localModel.GetLocalizedString("CHARACTER_NAME_" + PlayerCustomizationModel.instance.currentCharacter.ToString());
		
		// The damage label's width can change with language, so the monster stats are laid out
		// again once the panel is loaded.
		if(loaded == true)
		{
			SetUpMonsterStats();
		}
	}
}
