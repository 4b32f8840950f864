/*
 * Drives one networked racer in a Photon race: it builds the character and mount from the
 * instantiation data, tracks stars and the held weapon, and reacts to triggers, damage and RPCs.
 * Awake reads the race info, spawns the sprite and mount prefabs, fills a ragdoll pool and
 * registers with RaceController; Start then begins a position poll every 0.2 seconds and sets up
 * the local player's pointer and HUD. Jump, weapon and mount use each pass through a block/unblock
 * gate whose timers Update releases. Gameplay triggers are handled only on the instance whose view
 * is owned locally, while RPC handlers run on every client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Placed on the networked character root; needs CharacterState, CharacterAnimationController,
/// MountAnimationController and CharacterColor on the same object, since Awake fetches them with
/// GetComponent.
/// </summary>
public class CharacterDirector : Photon.MonoBehaviour
{
	public Transform centerPoint;
	/// <summary>
	/// Loaded in Awake only when race info is present; while it stays null CreateRagdoll returns
	/// null, so the pool stays empty.
	/// </summary>
	private GameObject ragdollPrefab;

	public CharacterCustomization characterCustomization { get; private set; }
	public CharacterState characterState { get; private set; }
	public CharacterAnimationController characterAnimation { get; private set; }
	public MountAnimationController mountAnimation { get; private set; }
	public CharacterColor characterColor { get; private set; }
	public Mount mount { get; private set; }
	/// <summary>
	/// Pre-filled with initialNumOfRagdolls instances in Awake; GetRagdoll takes from here first
	/// and creates a new ragdoll when it is empty.
	/// </summary>
	public Queue<GameObject> ragdollPool { get; private set; }

	/// <summary>
	/// currentStars is the spendable amount, reset to 0 when a mount is used; totalStars only ever
	/// grows, apart from the clamp at 0 in AddStars.
	/// </summary>
	public float currentStars { get; private set; }
	public float totalStars { get; private set; }
	public int starsToUseMount { get; private set; }

	public WeaponID heldWeapon { get; private set; }
	/// <summary>
	/// A weapon won from an item box waits here until the roll delay in Update has passed, then
	/// moves to heldWeapon.
	/// </summary>
	public WeaponID weaponToGet { get; private set; }

	/// <summary>
	/// True when this view's owner is the local Photon player; gates all HUD, camera and pointer
	/// work.
	/// </summary>
	public bool isMyCharacter { get; private set; }

	/// <summary>
	/// Components that must not outlive a death, such as pending delayed hazard attacks;
	/// DoKillReaction destroys each entry.
	/// </summary>
	public List<UnityEngine.Object> DestroyOnDeathList { get; private set; }

	/// <summary>
	/// Five slots indexed by casting RingStatType; they stay 0 when the race info carries no ring
	/// stats.
	/// </summary>
	public float[] offensiveRingStats { get; private set; }

	public CharacterCustomization characterID { get; private set; }
	public MonsterID monsterID { get; private set; }
	public string displayName { get; private set; }
	public CharacterRaceInfo characterRaceInfo{ get; private set; }

	/// <summary>
	/// Set from outside through EnableCountDownBoost; TryCountDownBoost needs both this and
	/// canTryCountDownBoost to send the boost RPC.
	/// </summary>
	private bool canDoCountDownBoost = false;

	/// <summary>
	/// Each *UnblockTime holds the Time.time after which Update sets the matching can* flag back to
	/// true.
	/// </summary>
	private float jumpUnblockTime = 0;
	private float weaponUnblockTime = 0;
	private float mountUnblockTime = 0;

	private int initialNumOfRagdolls = 3;

	private bool canTryCountDownBoost = true;
	private bool canJump = true;
	private bool canUseWeapon = true;
	private bool canUseMount = true;

	//Weapon
	private float timeToGetWeapon = 1.2f;
	/// <summary>
	/// Counts up in Update while weaponToGet is pending and is compared against timeToGetWeapon.
	/// </summary>
	private float timerToGetWeapon = 0;
	/// <summary>
	/// One chosen weapon per WeaponType, indexed by casting WeaponType; an item box picks one of
	/// these slots.
	/// </summary>
	private WeaponID[] selectedWeapons = new WeaponID[5];

	/// <summary>
	/// Particle objects parented by AttachPS, kept so CleanUpPS can remove them on death.
	/// </summary>
	private List<GameObject> attachedPS = new List<GameObject>();

	public delegate void CharacterDeathDelegate(CharacterDirector cd, ReactionID reaction, float deathTime);
	public delegate void CharacterSlowedDelegate(CharacterDirector cd, SlowedReactionID reactionID, float duration);
	public delegate void CharacterMountedDelegate(CharacterDirector cd);
	public delegate void CharacterDismountedDelegate(CharacterDirector cd);
	public delegate void CharacterFinishedRaceDelegate(CharacterDirector cd);
	public delegate void CharacterRagdollCreatedDelegate(CharacterDirector cd, CharacterRagdoll ragdoll);
	public delegate void CharacterRespawnDelegate(CharacterDirector cd);

	public CharacterDeathDelegate characterDeathDelegate;
	public CharacterSlowedDelegate characterSlowedDelegate;
	public CharacterMountedDelegate characterMountedDelegate;
	public CharacterDismountedDelegate characterDismountedDelegate;
	public CharacterFinishedRaceDelegate characterFinishedRaceDelegate;
	public CharacterRagdollCreatedDelegate characterRagdollCreatedDelegate;
	public CharacterRespawnDelegate characterRespawnDelegate;

	public PointerScript pointer;

	public int positionInRace { get; protected set; }	//1 = first

	/// <summary>
	/// Looping item-box roll sound; stopped, destroyed and replaced by the collect sound once the
	/// weapon arrives in Update.
	/// </summary>
	private AudioSource randomItemSource;

	void Awake()
	{
		// Components are fetched first because InitializeCharacter and InitializeMount below use
		// characterAnimation and mountAnimation.
		characterState = GetComponent<CharacterState>();
		characterAnimation = GetComponent<CharacterAnimationController>();
		mountAnimation = GetComponent<MountAnimationController>();
		characterColor = GetComponent<CharacterColor>();

		//get character and mount type
		if (this.photonView.instantiationData != null)
		{
			// The first instantiation-data entry is a string that CharacterRaceInfo parses; the
			// other fields of the race info come from it.
			object[] instantiationData = this.photonView.instantiationData;
			this.characterRaceInfo = CharacterRaceInfo.CreateCharacterRaceInfoFromString(instantiationData[0].ToString());

			InitializeCharacter(this.characterRaceInfo.characterCustomization);

			//initialize the speed of the character
			float topSpeed = this.characterRaceInfo.GetTopSpeed();
			float acceleration = this.characterRaceInfo.GetAceleration();
			this.characterState.SetTopSpeedAndAcceleration(topSpeed, acceleration);

			MonsterID mountID = this.characterRaceInfo.mountID;
			int mountEvolve = this.characterRaceInfo.mountEvolve;
			int mountLevel = this.characterRaceInfo.mountLevel;
			this.starsToUseMount = this.characterRaceInfo.starsToUseMount;

			// The mount prefab path uses mountEvolve + 1, so evolve 0 loads the prefab ending in
			// 1; mountLevel goes in as the attack power.
			InitializeMount(mountID, mountEvolve + 1, mountLevel);

			// The array is created whenever instantiation data exists, even when ringStats is null
			// and every slot stays 0.
			this.offensiveRingStats = new float[5];
			if (this.characterRaceInfo.ringStats != null)
			{
				this.offensiveRingStats[(int)RingStatType.WeakProjectileDamage] = this.characterRaceInfo.GetRingsStat(RingStatType.WeakProjectileDamage);
				this.offensiveRingStats[(int)RingStatType.StrongProjectileDamage] = this.characterRaceInfo.GetRingsStat(RingStatType.StrongProjectileDamage);
				this.offensiveRingStats[(int)RingStatType.MeleeBoostDamage] = this.characterRaceInfo.GetRingsStat(RingStatType.MeleeBoostDamage);
				this.offensiveRingStats[(int)RingStatType.TrapDamage] = this.characterRaceInfo.GetRingsStat(RingStatType.TrapDamage);
				this.offensiveRingStats[(int)RingStatType.SpecialDamage] = this.characterRaceInfo.GetRingsStat(RingStatType.SpecialDamage);
			}

			displayName = this.characterRaceInfo.displayName;

			if (GameModel.isTestMode)
			{
				Debug.Log("Character Race Info:" + this.characterRaceInfo.GetImportantString());
			}
		}

		// Must be created before InitializeRagdollPool, which enqueues into it.
		ragdollPool = new Queue<GameObject>();

		if (this.characterRaceInfo != null)
			ragdollPrefab = Resources.Load("Prefabs/Ragdolls/" + this.characterRaceInfo.characterCustomization + "/Ragdoll") as GameObject;
		InitializeRagdollPool();

		heldWeapon = WeaponID.None;
		weaponToGet = WeaponID.None;

		totalStars = 0;
		currentStars = 0;

		DestroyOnDeathList = new List<UnityEngine.Object>();

		// Ownership is compared against the local player; a view that is locally controlled but
		// owned by another player counts as a bot (see IsMyBot).
		if (this.photonView.owner == PhotonNetwork.player)
			isMyCharacter = true;
		else
			isMyCharacter = false;

		// Registration is paired with UnregisterNetworkCharacter in OnDestroy.
		RaceController.instance.RegisterNetworkCharacter(this);
	}

	void Start()
	{
		// Starts at once and repeats every 0.2 seconds, so positionInRace is fresh enough for
		// item-box rolls.
		InvokeRepeating("UpdatePositionInRace", 0, 0.2f);

		if (isMyCharacter)
		{
			// The pointer is scaled by 3.5, offset by (2, 1.75, 0) from the character and parented
			// so it follows it.
			GameObject pointerGO = Instantiate(Resources.Load("LWFSprites/Pointer/PointerPrefab") as GameObject, transform.position, Quaternion.identity) as GameObject;
			pointerGO.transform.localScale *= 3.5f;
			pointerGO.transform.position += new Vector3(2, 1.75f, 0);
			pointerGO.transform.parent = transform;

			this.pointer = pointerGO.GetComponent<PointerScript>();

			//Add the first mount sprite to the Mount Button
			RaceHUD.instance.MountButton.SetMountIcon(this.mount.mountSprite.mountID, this.mount.mountSprite.mountLevel);
		}

		// Runs in Start rather than Awake, after characterRaceInfo and isMyCharacter have been
		// set.
		InitializeSelectedWeapons();
	}

	/// <summary>
	/// The local player takes choices from WeaponShopModel; other characters take them from the
	/// dictionary carried in their race info. Sounds for all five are then preloaded.
	/// </summary>
	private void InitializeSelectedWeapons()
	{
		if (isMyCharacter)
		{
			selectedWeapons[(int)WeaponType.MeleeBoost] = WeaponShopModel.instance.GetSelectedWeapon(WeaponType.MeleeBoost);
			selectedWeapons[(int)WeaponType.Special] = WeaponShopModel.instance.GetSelectedWeapon(WeaponType.Special);
			selectedWeapons[(int)WeaponType.StrongProjectile] = WeaponShopModel.instance.GetSelectedWeapon(WeaponType.StrongProjectile);
			selectedWeapons[(int)WeaponType.Trap] = WeaponShopModel.instance.GetSelectedWeapon(WeaponType.Trap);
			selectedWeapons[(int)WeaponType.WeakProjectile] = WeaponShopModel.instance.GetSelectedWeapon(WeaponType.WeakProjectile);
		}
		else
		{
			selectedWeapons[(int)WeaponType.MeleeBoost] = characterRaceInfo.selectedWeapons[WeaponType.MeleeBoost];
			selectedWeapons[(int)WeaponType.Special] = characterRaceInfo.selectedWeapons[WeaponType.Special];
			selectedWeapons[(int)WeaponType.StrongProjectile] = characterRaceInfo.selectedWeapons[WeaponType.StrongProjectile];
			selectedWeapons[(int)WeaponType.Trap] = characterRaceInfo.selectedWeapons[WeaponType.Trap];
			selectedWeapons[(int)WeaponType.WeakProjectile] = characterRaceInfo.selectedWeapons[WeaponType.WeakProjectile];
		}

		//Load weapon sounds in selected weapons since we'll be sure to use them at the race
		SoundController.instance.LoadWeaponSounds(selectedWeapons[(int)WeaponType.MeleeBoost]);
		SoundController.instance.LoadWeaponSounds(selectedWeapons[(int)WeaponType.Special]);
		SoundController.instance.LoadWeaponSounds(selectedWeapons[(int)WeaponType.StrongProjectile]);
		SoundController.instance.LoadWeaponSounds(selectedWeapons[(int)WeaponType.Trap]);
		SoundController.instance.LoadWeaponSounds(selectedWeapons[(int)WeaponType.WeakProjectile]);
	}

	/// <summary>
	/// Releases expired action blocks, completes a pending weapon roll after the delay and, in test
	/// mode for the local player, handles debug keys.
	/// </summary>
	void Update()
	{
		// The check is strict, so after UnBlockJump sets the time to 0 the next frame re-enables
		// jumping.
		if (!canJump && Time.time > jumpUnblockTime)
		{
			canJump = true;
		}

		if (!canUseWeapon && Time.time > weaponUnblockTime)
		{
			canUseWeapon = true;

			if (isMyCharacter)
				RaceHUD.instance.weaponButton.ToggleButtonUseState(true);
		}

		if (!canUseMount && Time.time > mountUnblockTime)
		{
			canUseMount = true;

			if (isMyCharacter)
				RaceHUD.instance.MountButton.ToggleButtonUseState(true);
		}

		if (weaponToGet != WeaponID.None)
		{
			// With timeToGetWeapon at 1.2, a weapon rolled at frame time 0 is handed over on the
			// first frame after 1.2 seconds have been added.
			timerToGetWeapon += Time.deltaTime;
			if (timerToGetWeapon > timeToGetWeapon)
			{
				heldWeapon = weaponToGet;
				weaponToGet = WeaponID.None;
			
				if (isMyCharacter)
				{
					RaceHUD.instance.weaponButton.SetWeaponIcon(heldWeapon, true);
					
					// Only the local player started a roll sound, so only that path stops it and
					// plays the collect sound.
					if (randomItemSource != null)
					{
						randomItemSource.loop = false;
						randomItemSource.Stop();
						GameObject.Destroy(randomItemSource);
						randomItemSource = null;
						
						SoundController.instance.PlaySound(SoundEnum.ItemBoxCollect);
					}
				}
			}
		}

		if (GameModel.isTestMode && isMyCharacter)
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				this.Jump();
			}

			if (Input.GetKeyDown(KeyCode.E))
			{
				this.UseMount();
			}
			
			if (Input.GetKeyDown(KeyCode.Alpha1) && Input.GetKey(KeyCode.LeftControl))
			{
				FlyToPodium();
			}

			if (Input.GetKeyDown(KeyCode.Q))
			{
				WeaponController.instance.UseWeapon(WeaponModel.instance.qWeapon, this.gameObject);
			}

			if (Input.GetKeyDown(KeyCode.Period))
			{
				this.UseMount(true);
			}

			// Holding LeftControl with Q also triggers the plain Q branch above in the same frame.
			if (Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.LeftControl))
			{
				// Fires every WeaponID from 2 through 26 at once, then logs collected sound enums
				// a second later.
				for (int i = 2; i <= 26; i++)
				{
					WeaponController.instance.UseWeapon((WeaponID)i, this.gameObject);
				}

				StartCoroutine(PrintTestSoundEnumsSoon());
			}
		}
	}

	private IEnumerator PrintTestSoundEnumsSoon()
	{
		yield return new WaitForSeconds(1);

		Debug.LogError("All Sound Enums:" + SoundController.instance.testAllWeaponSoundEnums);
	}

	/// <summary>
	/// Every pickup and hazard is handled only on the instance that owns this view; remote copies
	/// ignore triggers.
	/// </summary>
	void OnTriggerEnter(Collider iCollider)
	{
		if (photonView.isMine)
		{
			if (iCollider.gameObject.tag == "ItemBox")
			{

				// A new roll starts only when nothing is held or pending; the box is still
				// collected either way.
				if (heldWeapon == WeaponID.None && weaponToGet == WeaponID.None)
				{
					// The weapon type is drawn using positionInRace, then mapped to this
					// character's chosen weapon of that type.
					this.weaponToGet = this.selectedWeapons[(int)WeaponModel.instance.GetRandomWeaponType(this.positionInRace)];
					
					if (isMyCharacter)
					{
						timerToGetWeapon = 0;

						RaceHUD.instance.weaponButton.RandomizeWeaponIcon();

						//is Test with research weapons
						if (StageController.instance.currentSetStageID == 0)
						{
							this.weaponToGet = WeaponID.HomingMissile;
						}
						
						randomItemSource = SoundController.instance.PlaySound(SoundEnum.ItemBoxRandom);
						if (randomItemSource != null)
							randomItemSource.loop = true;
					}


				}

				if (isMyCharacter)
				{
					// Only the local player collects the box object, so bots hitting it leave it
					// in place.
					iCollider.gameObject.GetComponent<ItemBox>().CollectItemBox();
				}
			}
			else if (iCollider.tag == "Coin" && characterState.characterLife != CharacterLife.Dead)
			{
				CoinScript coinScript = iCollider.gameObject.GetComponent<CoinScript>();

				float starMultiplier = AcademyModel.instance.GetAcademyStatAtLevel(AcademyType.StarMultiplier, this.characterRaceInfo.GetAcademyLevel(AcademyType.StarMultiplier));
				float ringsMultiplier = this.characterRaceInfo.GetRingsStat(RingStatType.StarCollection);

				// Worked example: a coin of value 10 with a star multiplier of 0.2 and rings of
				// 0.1 gives 10 × 1.2 × 1.1 = 13.2. This local totalStars is separate from the
				// property; AddStars updates both counters.
				float totalStars = coinScript.value * (1 + starMultiplier) * (1 + ringsMultiplier);

				this.AddStars(totalStars);

				if (isMyCharacter)
				{
					coinScript.CollectCoin();
				}
			}
			else if (iCollider.gameObject.tag == "Hazard" || iCollider.tag == "FallHazard")
			{
				Hazard hazard = iCollider.gameObject.GetComponent<Hazard>();
				// Delayed hazards are handed to a DelayAttackScript added to this object and
				// listed for destruction on death, so dying cancels the pending hit.
				if ((hazard != null) && hazard.useDelay)
				{
					DelayAttackScript delayAttackScript = this.gameObject.AddComponent(typeof(DelayAttackScript)) as DelayAttackScript;
					delayAttackScript.AttackWithHazard(hazard, hazard.delayTime);

					DestroyOnDeathList.Add(delayAttackScript);
				}
				else
				{
					characterState.AttackCharacter(hazard);
				}
			}
			else if (iCollider.gameObject.tag == "SlowHazard")
			{
				SlowHazard slowHazard = iCollider.gameObject.GetComponent<SlowHazard>();
				if (slowHazard != null)
				{
					// The slow hazard is notified before the character is slowed; without a
					// SlowHazard component the trigger does nothing.
					slowHazard.OnHazardUsed();
					characterState.SlowCharacter(slowHazard);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (randomItemSource != null)
		{
			GameObject.Destroy(randomItemSource);
		}

		// Balances RegisterNetworkCharacter from Awake; the component references are cleared
		// afterwards.
		RaceController.instance.UnregisterNetworkCharacter(this);

		this.characterState = null;
		this.characterAnimation = null;
		this.mountAnimation = null;
		this.mount = null;
		this.characterColor = null;
		
		this.pointer = null;
	}

	/// <summary>
	/// True for a character controlled on this client but not owned by the local player.
	/// </summary>
	public bool IsMyBot()
	{
		return photonView.isMine && !isMyCharacter;
	}

	#region Character status event

	public void SetCharacterRaceInfo(CharacterRaceInfo _characterRaceInfo)
	{
		this.characterRaceInfo = _characterRaceInfo;
	}

	/// <summary>
	/// Loads "Prefabs/Characters/&lt;id&gt;Prefab", hands its sprite to the animation controller
	/// and parents it at centerPoint; when the load fails only an error is logged.
	/// </summary>
	private void InitializeCharacter(CharacterCustomization customizationID)
	{
		characterID = customizationID;

		string characterPrefabPath = "Prefabs/Characters/" + customizationID + "Prefab";
		GameObject characterGO = Instantiate(Resources.Load(characterPrefabPath)) as GameObject;

		if (characterGO != null)
		{
			this.characterCustomization = customizationID;

			characterAnimation.SetCharacterSprite(characterGO.GetComponent<CharacterLWFSprite>());

			characterGO.transform.parent = centerPoint;
			characterGO.transform.localPosition = Vector3.zero;
		}
		else
		{
			Debug.LogError(customizationID + " prefab not found.");
		}
	}

	/// <summary>
	/// Mirrors InitializeCharacter for the mount, but leaves the mount inactive after setting it
	/// up, and passes attackPower to Mount.Initialize.
	/// </summary>
	private void InitializeMount(MonsterID mountID, int level, int attackPower)
	{
		this.monsterID = mountID;

		string mountPrefabPath = "Prefabs/Mounts/Mount" + mountID + level;

		GameObject mountResource = Resources.Load(mountPrefabPath) as GameObject;
		GameObject mountPrefab = null;

		if (mountResource != null)
		{
			mountPrefab = Instantiate(mountResource) as GameObject;
		}

		if (mountPrefab != null)
		{
			mountAnimation.SetMountSprite(mountPrefab.GetComponent<MountLWFSprite>());

			mountPrefab.transform.parent = centerPoint;
			mountPrefab.transform.localPosition = Vector3.zero;

			//Deactivate first as in most cases we will use a mount
			mountPrefab.SetActive(false);

			mount = mountPrefab.GetComponent<Mount>();
			mount.Initialize(this, mountAnimation.mountSprite, attackPower);
		}
		else
		{
			Debug.LogError(mountID + " prefab not found.");
		}
	}

	/// <summary>
	/// Test-mode shortcut: moves to the finish line while keeping the character's own z depth.
	/// </summary>
	private void FlyToPodium()
	{
		Vector3 podiumPos = StageController.instance.currentStage.finishLinePosition.position;
		podiumPos.z = this.transform.position.z;

		this.transform.position = podiumPos;
	}

	#endregion

	#region Ragdoll
	/// <summary>
	/// Ragdolls that fail to create are skipped, so the pool can hold fewer than
	/// initialNumOfRagdolls.
	/// </summary>
	protected void InitializeRagdollPool()
	{
		for(int i=0; i < initialNumOfRagdolls; i++)
		{
			GameObject ragdollGO = CreateRagdoll();
			if (ragdollGO != null)
			{
				ragdollPool.Enqueue(ragdollGO);
			}
		}
	}

	protected GameObject CreateRagdoll()
	{
		if (ragdollPrefab == null)
		{
			return null;
		}

		// New ragdolls spawn at (-999, -999, -999), away from the track, until GetRagdoll moves
		// them to the character.
		Vector3 initialPos = Vector3.one * -999f;
		GameObject ragdollGO = Instantiate(ragdollPrefab, initialPos, Quaternion.identity) as GameObject;
		if (ragdollGO == null)
		{
			return null;
		}

		// Every created ragdoll is also recorded in RaceController.allRagdolls.
		RaceController.instance.allRagdolls.Add(ragdollGO);

		return ragdollGO;
	}
	#endregion
	
	#region BoostPlatform Network RPCs
	
	#region CountDown Boost
	/// <summary>
	/// Every call clears canTryCountDownBoost. A failed press restarts a single 0.3 second timer,
	/// so repeated presses less than 0.3 seconds apart keep failing.
	/// </summary>
	protected void TryCountDownBoost()
	{
		if ( canTryCountDownBoost && canDoCountDownBoost )
		{
			photonView.RPC("DoCountDownBoost", PhotonTargets.All);
		}
		else
		{
			// Cancelling first keeps only one pending reset.
			CancelInvoke("CanTryForBoostAgain");
			Invoke("CanTryForBoostAgain", 0.3f);
		}

		canTryCountDownBoost = false;
	}

	protected void CanTryForBoostAgain()
	{
		canTryCountDownBoost = true;
	}

	#endregion
	#endregion

	/// <summary>
	/// Rank is 1 plus the number of listed characters further along x. Example: mine at x 8 and
	/// others at 10, 20 and 5 gives rank 3; this character never counts itself, because the
	/// comparison is strict.
	/// </summary>
	private void UpdatePositionInRace()
	{
		int _positionInRace = 1;

		foreach(CharacterState characterState in RaceController.instance.characterList)
		{
			if (characterState == null)
				continue;
			
			if (characterState.transform.position.x > transform.position.x)
				_positionInRace++;
		}

		positionInRace = _positionInRace;
		
		//positionInRace is used for randomitems
		if (isMyCharacter)
		{
			MainCameraScript.instance.UpdateCurrentPlayerPosition(positionInRace);
		}
	}

	/// <summary>
	/// Needs local control, a live character, no mount block, an uncrossed finish line and enough
	/// stars unless forceUse is set; the stars are spent before the RPC reaches every client.
	/// </summary>
	public void UseMount(bool forceUse = false)
	{
		if (!this.photonView.isMine || this.characterState.characterLife != CharacterLife.Alive)
			return;

		if (!canUseMount || characterState.hasCrossedFinishLine)
			return;

		if (!forceUse && currentStars < starsToUseMount)
			return;

		currentStars = 0;

		photonView.RPC("GetOnMount", PhotonTargets.All);

		if (isMyCharacter)
		{
			RaceHUD.instance.MoveMountButton(false);

			if (pointer != null)
				pointer.GetOnMount();
		}
	}

	/// <summary>
	/// Negative values can lower stars, but both counters are clamped at 0; e.g. current 3 plus -5
	/// gives 0.
	/// </summary>
	public void AddStars(float value)
	{
		totalStars += value;
		currentStars += value;

		if (totalStars < 0)
			totalStars = 0;

		if (currentStars < 0)
			currentStars = 0;

		//Show Star Bar on All button for local player
		if (isMyCharacter && currentStars >= starsToUseMount && !characterState.hasCrossedFinishLine)
		{
			RaceHUD.instance.MoveMountButton(true);
		}
	}

	/// <summary>
	/// Consumes the held weapon; blocked or dead characters keep it for later.
	/// </summary>
	public void UseHeldWeapon()
	{
		if (!canUseWeapon || characterState.characterLife == CharacterLife.Dead)
			return;

		if (heldWeapon != WeaponID.None)
		{
			WeaponController.instance.UseWeapon(heldWeapon, this.gameObject);

			heldWeapon = WeaponID.None;

			if (isMyCharacter)
			{
				RaceHUD.instance.weaponButton.SetWeaponIcon(heldWeapon, true);
			}
		}
	}

	/// <summary>
	/// During Racing or PostRace a press jumps; during CountingDown it becomes a boost attempt; in
	/// any other state it does nothing.
	/// </summary>
	public void Jump()
	{
		if (!canJump)
		{
			return;
		}

		RaceState raceState = RaceController.instance.currentRaceState;

		if (raceState == RaceState.Racing || raceState == RaceState.PostRace)
		{
			characterState.TryDoJump();
		}
		else if (raceState == RaceState.CountingDown)
		{
			TryCountDownBoost();
		}
	}

	#region Block/Unblock action
	/// <summary>
	/// Blocks only extend, never shorten. Example: blocked until 10, a BlockJump(2) at time 6 would
	/// end at 8, so it is ignored.
	/// </summary>
	public void BlockJump(float blockTime)
	{
		if ((Time.time + blockTime) > jumpUnblockTime)
		{
			jumpUnblockTime = Time.time + blockTime;
			canJump = false;
		}
	}

	/// <summary>
	/// Canceling works through Update: with the time at 0 the flag is restored on the next frame.
	/// </summary>
	public void UnBlockJump()
	{
		jumpUnblockTime = 0;
	}

	public void BlockWeapon(float blockTime)
	{
		if ((Time.time + blockTime) > weaponUnblockTime)
		{
			weaponUnblockTime = Time.time + blockTime;
			canUseWeapon = false;
			
			if (isMyCharacter)
				RaceHUD.instance.weaponButton.ToggleButtonUseState(false);
		}
	}

	public void BlockMount(float blockTime)
	{
		if ((Time.time + blockTime) > mountUnblockTime)
		{
			mountUnblockTime = Time.time + blockTime;
			canUseMount = false;
			
			if (isMyCharacter)
				RaceHUD.instance.MountButton.ToggleButtonUseState(false);
		}
	}

	/// <summary>
	/// Applies the same duration to each chosen action through the extend-only Block methods.
	/// </summary>
	public void DisableActions(float duration, bool disableJump = true, bool disableWeapon = true, bool disableMount = true)
	{
		if (disableJump)
		{
			BlockJump(duration);
		}

		if (disableWeapon)
		{
			BlockWeapon(duration);
		}

		if (disableMount)
		{
			BlockMount(duration);
		}
	}
	#endregion

	//Damage
	public void DoKillReaction(ReactionID reaction, float deathTime, Vector2 respawnPosition, Vector2 attackerPosition)
	{
		if (characterDeathDelegate != null)
		{
			characterDeathDelegate(this, reaction, deathTime);
		}

		CleanUpPS();

		CharacterRagdoll ragdoll = null;

	    if (reaction == ReactionID.DraggedUpAndDown)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.NoRagdoll)
		{
			characterAnimation.SetCharacterVisible(false);
		}
		else if (reaction == ReactionID.InheritVelocity)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.LaunchForward)
		{
			characterAnimation.SetCharacterVisible(true);

			PlayAnimation(CharacterAnimations.LaunchForward, false);

			CharacterLWFSprite lws = characterAnimation.characterLWFSprite;
			// Shifts the sprite 3 units along z; LaunchBack below shifts it the other way.
			lws.transform.localPosition += Vector3.back * 3f;
		}
		else if (reaction == ReactionID.LaunchBack)
		{
			characterAnimation.SetCharacterVisible(true);

			PlayAnimation(CharacterAnimations.LaunchBack, false);

			CharacterLWFSprite lws = characterAnimation.characterLWFSprite;
			lws.transform.localPosition += Vector3.forward * 3f;
		}
		else if (reaction == ReactionID.ExplodeAwayFrom)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.FlipUpwards)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.RagdollOnly)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.HomingMissileReaction )
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.Burn)
		{
			characterAnimation.SetCharacterVisible(false);
			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.FakeItemBoxReaction)
		{
			characterAnimation.SetCharacterVisible(false);

			StartCoroutine(FakeItemBoxReactionHelper(respawnPosition, attackerPosition));
		}
		else if (reaction == ReactionID.SpearStickToRagdoll)
		{
			characterAnimation.SetCharacterVisible(false);

			ragdoll = GetRagdoll(reaction, respawnPosition, attackerPosition);
		}
		else if (reaction == ReactionID.FallHole)
		{
			characterAnimation.SetCharacterVisible(false);

			// Falling into a hole reuses the InheritVelocity ragdoll. For the local player the
			// soul is created at once with deathTime, and the reference is then cleared, so the
			// camera-follow and ragdoll-created steps below are skipped.
			ragdoll = GetRagdoll(ReactionID.InheritVelocity, respawnPosition, attackerPosition);

			if (isMyCharacter)
			{
				ragdoll.InitializeRagdollToCreateSoul(0f, gameObject, deathTime);
			}

			ragdoll = null;
		}

		// Only the local player's camera follows the ragdoll head and starts the soul countdown.
		if (isMyCharacter && ragdoll != null)
		{
			MainCameraScript.instance.SetCameraToFollowRagdoll(ragdoll.head);
		
			ragdoll.InitializeRagdollToCreateSoul(deathTime, gameObject);
		}

		if (isMyCharacter && pointer != null)
			pointer.HidePointer();

		for(int i = DestroyOnDeathList.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(DestroyOnDeathList[i]);
		}

		if(ragdoll != null && characterRagdollCreatedDelegate != null) {
			characterRagdollCreatedDelegate(this, ragdoll);
		}
	}

	/// <summary>
	/// The fake item box ragdoll appears after 0.5 seconds; it is not returned, so no camera follow
	/// or ragdoll event follows it.
	/// </summary>
	protected IEnumerator FakeItemBoxReactionHelper(Vector2 respawnPosition, Vector2 attackerPosition)
	{
		yield return new WaitForSeconds(0.5f);

		GetRagdoll(ReactionID.FlipUpwards, respawnPosition, attackerPosition);
	}

	//event caused by barbed wire, dragon spit, item machine
	[RPC]
	public void DoSlowedReaction(int reactionID, Vector3 pos, float duration, PhotonMessageInfo info)
	{
		if (characterSlowedDelegate != null)
		{
			characterSlowedDelegate(this, (SlowedReactionID)reactionID, duration);
		}

		float trueDuration = duration;
		
		//Sender sent it a while ago, account for that
		if (!info.sender.isLocal)
		{
			// Example: a 2 second slow that was sent 0.3 seconds ago by PhotonNetwork time lasts
			// 1.7 seconds here; when the delay reaches 2 or more, nothing else happens.
			trueDuration -= (float)(PhotonNetwork.time - info.timestamp);
		}
		
		//This event has expired, return
		if (trueDuration <= 0)
		{
			return;
		}

		SlowedReactionID slowedReactionID = (SlowedReactionID)reactionID;

		string startPrefabPath = string.Empty;
		Vector3 startPrefabPos = pos;

		string persistentPrefabPath = string.Empty;
		Vector3 persistentPrefabPos = characterAnimation.characterLWFSprite.transform.position;

		if (slowedReactionID == SlowedReactionID.Trip)
		{
			// Trip plays the fall then get-up animations, slows the character and blocks every
			// action for the remaining time.
			PlayAnimation(CharacterAnimations.TripFallDown, CharacterAnimations.TripGetUp, trueDuration, false);
			
			characterState.AddSpeedModifierLocal(ModifierType.Debuff, -100000, -.5f, trueDuration);
			
			DisableActions(trueDuration);
		}
		else if (slowedReactionID == SlowedReactionID.Electrocuted)
		{
			PlayAnimation(CharacterAnimations.Electrocuted, CharacterAnimations.Run, trueDuration, true);

			characterState.AddSpeedModifierLocal(ModifierType.Debuff, -100000, -100000, trueDuration);

			DisableActions(trueDuration);

			// Electrocuted adds a particle effect 0.1 in front of the sprite on z.
			persistentPrefabPath = "Prefabs/ElectrocutedPS";

			persistentPrefabPos += new Vector3(0, 0, -0.1f);
		}

		GameObject startPrefab = Resources.Load(startPrefabPath) as GameObject;

		if (startPrefab != null)
		{
			Instantiate(startPrefab, startPrefabPos, Quaternion.identity);
		}

		// A loaded effect is parented to the character and timed by AutoDestroyObject, which is
		// added when the prefab lacks one, to vanish when the slow ends.
		GameObject persistentPrefab = Resources.Load(persistentPrefabPath) as GameObject;

		if (persistentPrefab != null)
		{
			GameObject persistentPrefabGO = Instantiate(persistentPrefab, persistentPrefabPos, Quaternion.identity) as GameObject;

			if (persistentPrefabGO != null)
			{
				persistentPrefabGO.transform.parent = this.transform;

				AutoDestroyObject autoDestroy = persistentPrefabGO.GetComponent<AutoDestroyObject>();

				if (autoDestroy == null)
				{
					autoDestroy = persistentPrefabGO.AddComponent<AutoDestroyObject>();
				}

				autoDestroy.ResetDestroyTimer(trueDuration);
			}
		}
	}

	/// <summary>
	/// Runs on every client, so each copy of the attacker adds the star bonus; only the local
	/// player plays the collect effect at the hit character's position.
	/// </summary>
	[RPC]
	public void ReportWeaponHit(int weaponID, int starBonus, int hitCharacterViewID)
	{
		if (GameModel.isTestMode && this.photonView.owner == PhotonNetwork.player)
		{
			Debug.Log("Just hit player " + hitCharacterViewID + " with a " + ((WeaponID)weaponID).ToString() + " and got bonus " + starBonus + " stars");
		}

		AddStars(starBonus);

		if (isMyCharacter)
		{
			GameObject hitCharacterGO = RaceController.instance.GetCharacterGOByViewID(hitCharacterViewID);
			if (hitCharacterGO != null)
			{
				RaceHUD.instance.mountBar.PlayCollectPS(hitCharacterGO.transform.position);
			}
		}
	}

	#region Emoticon
	public void PlayEmoticon(Emoticon emoticon)
	{
		if (emoticon != null)
		{
			// Only the ID is sent; every client resolves it in PlayEmoticonRPC.
			photonView.RPC("PlayEmoticonRPC", PhotonTargets.All, emoticon.emoticonID);
		}
	}

	public void PlayEmoticon(string iEmoticonID)
	{
		photonView.RPC("PlayEmoticonRPC", PhotonTargets.All, iEmoticonID);
	}

	[RPC]
	public void PlayEmoticonRPC(string emoticonID)
	{
		// The emoticon follows this character when the prefab is created; the position indicator
		// is shown even when creation returns null.
		Emoticon emoticon = EmoticonModel.GetEmoticon(emoticonID);
		GameObject emoticonPrefab = EmoticonModel.instance.CreateEmoticon(emoticon);

		if (emoticonPrefab != null)
		{
			EmoticonScript emoticonScript = emoticonPrefab.GetComponent<EmoticonScript>();
			emoticonScript.SetCharacterToFollow(this);
			emoticonScript.PlayAnimation();
		}

		RaceHUD.instance.PositionIndicator.ShowEmoticon(gameObject, emoticon);
	}
	#endregion
	#region BoostPlatform Network RPCs
	
	#region CountDown Boost
	public void EnableCountDownBoost(bool enabled = true)
	{
		canDoCountDownBoost = enabled;
	}
	#endregion
	#endregion

		#region Ragdoll Helper Methods
	/// <summary>
	/// Takes a pooled ragdoll or makes a new one, resets its parts, moves it to the character, sets
	/// its owner and plays the reaction. Returns null when no ragdoll or component is available.
	/// </summary>
	public CharacterRagdoll GetRagdoll(ReactionID reactionID, Vector3 respawnPosition, Vector3 attackerPosition)
	{
		CharacterRagdoll characterRagdoll = null;
		GameObject ragdollGO = null;

		if (ragdollPool.Count > 0)
		{
			ragdollGO = ragdollPool.Dequeue();
		}
		else
		{
			ragdollGO = CreateRagdoll();
		}

		if (ragdollGO != null)
		{
			characterRagdoll = ragdollGO.GetComponent<CharacterRagdoll>();
			
			if (characterRagdoll != null)
			{
				characterRagdoll.ResetBodyPartPositions();
				characterRagdoll.transform.position = transform.position;
				characterRagdoll.owner = this;

				characterRagdoll.PlayReaction(reactionID, respawnPosition, attackerPosition);
			}
		}

		return characterRagdoll;
	}
	#endregion

	#region Play Animations

	public void PlayReadyAnimation()
	{
		this.PlayAnimation(CharacterAnimations.ReadyInit, false);
	}

	public void PlayAnimation(CharacterAnimations anim, bool looped = false)
	{
		characterAnimation.characterLWFSprite.PlayAnimation(anim, looped);
	}

	public void PlayAnimation(CharacterAnimations anim, CharacterAnimations queuedAnimation, float delay = 0f, bool looped = false)
	{
		characterAnimation.characterLWFSprite.PlayAnimation(anim, queuedAnimation, delay, looped);
	}

	public void PlayThrowingAnimation(CharacterAnimations anim, double activationTime)
	{
		characterAnimation.characterLWFSprite.PlayThrowingAnimation(anim, activationTime);
	}

	public void PlayMountAnimation(MountAnimations anim, bool looped = false)
	{
		mountAnimation.mountSprite.PlayAnimation(anim, looped);
	}

	public void PlayMountAnimation(MountAnimations anim, MountAnimations queuedAnimation)
	{
		mountAnimation.mountSprite.PlayAnimation(anim, queuedAnimation);
	}
	#endregion

	#region Weapons
	/// <summary>
	/// Parenting to the sprite makes the weapon move with the character; the tracked entry records
	/// whether it animates.
	/// </summary>
	public void TrackThisWeapon(GameObject weapon, bool animate)
	{
		characterAnimation.trackedWeaponList.Add(new CharacterAnimationController.TrackedWeapon(weapon, animate));
		weapon.transform.parent = characterAnimation.characterLWFSprite.transform;
	}

	public void TrackThisWeapon(GameObject weapon)
	{
		TrackThisWeapon(weapon, true);
	}
	#endregion

	#region Mounts
	/// <summary>
	/// param[0] carries the caller's player ID, parsed with Convert.ToInt32, which throws on
	/// non-numeric text. The whole array, including that ID, is forwarded to the caller's mount;
	/// unknown IDs or missing mounts are ignored.
	/// </summary>
	[RPC]
	public void InvokeMountMethod(string[] param)
	{
		if (param.Length == 0)
			return;

		int callerID = Convert.ToInt32(param[0]);

		if (RaceController.instance.playerList.ContainsKey(callerID))
		{
			CharacterDirector cd = RaceController.instance.playerList[callerID];

			if (cd != null)
			{
				if (cd.mount != null)
				{
					cd.mount.InvokeMountMethod(param);
				}
			}
		}
	}
	#endregion

	public void HidePointerAtPodium()
	{
		if (isMyCharacter && pointer != null)
		{
			pointer.HidePointer();
		}
	}

	/// <summary>
	/// Rank is 1 plus the number of recorded finish times that are strictly earlier, so tied times
	/// share a rank; a character with no finish time gets 4. Example: times 30, 25 and 30 rank the
	/// two 30s third.
	/// </summary>
	public void FinalizePodiumPosition()
	{
		Dictionary<int, double> dict = RaceController.instance.finishTimes;

		int finalPlayerPosition = 1;

		if (dict.ContainsKey(this.photonView.viewID))
		{
			double seconds = dict[this.photonView.viewID];
			
			foreach (int viewID in dict.Keys)
			{
				if (dict[viewID] < seconds)
				{
					finalPlayerPosition++;
				}
			}
		}
		else
		{
			finalPlayerPosition = 4;
		}

		RaceController.instance.SetPodiumPosition(this.photonView.viewID, finalPlayerPosition);

		// Only the local player's director updates the end-of-race summary.
		if (this.photonView.viewID == RaceController.instance.localPlayerDirector.photonView.viewID)
		{
			EndRaceSummaryPanel.instance.FinalizePosition(finalPlayerPosition);
		}
	}

	public void AttachPS(GameObject instantiatedPS, bool infront = true)
	{
		// Keeps x and y, and sets z 0.15 in front of centerPoint (negative offset) or 0.15 behind
		// it.
		instantiatedPS.transform.position = new Vector3(instantiatedPS.transform.position.x, instantiatedPS.transform.position.y, centerPoint.position.z + (infront ? -0.15f : 0.15f));
		instantiatedPS.transform.parent = centerPoint;
		attachedPS.Add(instantiatedPS);
	}

	public void CleanUpPS()
	{
		//Clean up
		for (int psIndex = attachedPS.Count - 1; psIndex >= 0; psIndex--)
		{
			if (attachedPS[psIndex] == null)
			{
				attachedPS.RemoveAt(psIndex);
				continue;
			}

			// Uses AutoDestroyObject.DestroyNow when present, otherwise destroys the object
			// directly.
			AutoDestroyObject ado = attachedPS[psIndex].GetComponent<AutoDestroyObject>();
			if (ado != null)
			{
				ado.DestroyNow();
			}
			else
			{
				UnityEngine.Object.Destroy(attachedPS[psIndex]);
			}
			
			attachedPS.RemoveAt(psIndex);
		}
	}

	/// <summary>
	/// Resets the animation position and reparents the sprite under the stage podium, if the sprite
	/// and stage exist.
	/// </summary>
	public void DoPodiumFinalization()
	{
		if (characterAnimation != null)
		{
			characterAnimation.ResetPosition();
			if ((characterAnimation.characterLWFSprite != null) && (StageController.instance.currentStage != null))
			{
				characterAnimation.characterLWFSprite.transform.parent = StageController.instance.currentStage.podium.gameObject.transform;
			}
		}
	}
}
