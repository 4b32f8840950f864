/*
 * Spawner for one use of a weapon, created over the network. Start reads the instantiation data
 * (send time, owner view id, level) and sets activation 0.2 s of network time later, or at once
 * for SpeedBoost. It fills a pool of weapon instances sized by level, shows a thrown-item image
 * and cast animation on the owner, and subscribes to the owner's death and slow events. A
 * coroutine waits for network time to reach activation, then releases pooled weapons one by one,
 * timeBetweenCreation apart. If the owner dies or is slowed, the owning client network-destroys
 * the manager, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// This script is bounded to network instantiated game object
// so, instead of using regular awake to set up the script
// we need to make sure the gameobject is fully instantiated and input correct data

public class WeaponManager : Photon.MonoBehaviour {

    public GameObject weaponPrefab;
    public WeaponID weaponID;

    /// <summary>
    /// Indexed by weapon level, with out-of-range levels clamped by GetNumberToCreate.
    /// </summary>
    public int[] numberToCreateByLevel = new int[] { 1 };

    public SoundEnum[] soundOnFirstSiteEnum;
    public SoundEnum[] soundOnActivateEnum;

    public float timeBetweenCreation = 0.1f;

    protected Queue<GameObject> weaponPool;
    protected GameObject ownerCharacterGO;
    /// <summary>
    /// Delay, in network-time seconds, between the spawn send time and weapon release.
    /// </summary>
    public static readonly double timeToActivate = 0.2f;
    protected double activationTime;
    protected bool isActivated;

    protected int weaponLevel;

    protected float creationTimer;
    protected float creationTime;

    protected int ownerViewID;

    /// <summary>
    /// Set only by OnApplicationQuit; it lets OnDestroy skip its cleanup while the application
    /// shuts down.
    /// </summary>
    protected bool isExiting = false;

    protected GameObject thrownItemImage;
    public bool useCastAnimation = true;
    public bool useThrowImage = true;

    protected CharacterDirector ownerDirector;

	// Use this for initialization
	protected virtual void Awake () {
        if (GameModel.isTestMode && SoundController.needToPrintWeaponEnumsInTestMode)
            PrintAllSoundsNeeded();
    }

    protected virtual void Start()
    {
        double time = 0;
        object[] data = this.photonView.instantiationData;
        // Without data, the time, owner and level all stay 0, so activation falls at 0.2 and the
        // owner lookup uses view id 0.
        if (data != null)
        {
            time = (double)data[0];
            this.ownerViewID = (int)data[1];
            this.weaponLevel = (int)data[2];
        }

        // Example: a send time of 100.0 gives an activation time of 100.2.
        activationTime = time + timeToActivate;
        if (weaponID == WeaponID.SpeedBoost)
        {
            activationTime = time;
        }

        creationTime = GetTimeToCreate(weaponLevel);

        ownerCharacterGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);
        // An early return here skips registration, the pool and the activation coroutine, and
        // leaves ownerDirector null so OnDestroy returns at once.
        if (ownerCharacterGO == null)
            return;
            
        ownerDirector = ownerCharacterGO.GetComponent<CharacterDirector>();
        if (ownerDirector == null)
            return;

        WeaponController.instance.RegisterWeaponManager(this);
        weaponPool = new Queue<GameObject>();

        int numberToCreate = GetNumberToCreate(weaponLevel);
        for (int i = 0; i < numberToCreate; i++)
        {
            GameObject weaponGO = Instantiate(weaponPrefab) as GameObject;
            weaponPool.Enqueue(weaponGO);
            
            Weapon weapon = weaponGO.GetComponent<Weapon>();
            if (ownerCharacterGO != null)
                weapon.Initialize(this, ownerCharacterGO.GetPhotonView().viewID, weaponLevel);
            WeaponController.instance.RegisterWeapon(weapon);

            // Only the first instance supplies a copy of its visuals as the thrown image, and the
            // first-sight sound plays once.
            if(i == 0 && useThrowImage && useCastAnimation)
            {
                thrownItemImage = (Instantiate(weapon.weaponVisualsGO)) as GameObject;
                if(thrownItemImage != null)
                {
                    thrownItemImage.SetActive(true);
                }
                SoundController.instance.PlaySound(soundOnFirstSiteEnum, gameObject);


            }
        }

        //Play throw animation.
        if (ownerCharacterGO != null)
        {
            CharacterDirector cd = ownerDirector;
            if(useCastAnimation && cd != null)
            {
                if (thrownItemImage != null)
                {
                    cd.TrackThisWeapon(thrownItemImage, false);
                }

                // The cast animation is timed to end at activationTime; an owner in any other life
                // state gets no animation.
                if (cd.characterState.characterLife == CharacterLife.Mounted)
                    cd.PlayThrowingAnimation(CharacterAnimations.MountedCastThrow, activationTime);

                if (cd.characterState.characterLife == CharacterLife.Alive)
                    cd.PlayThrowingAnimation(CharacterAnimations.CastThrow, activationTime);
            }
            

            if (cd != null)
            {
                // OnDestroy removes these same handlers, so a destroyed manager is not called
                // back.
                cd.characterDeathDelegate += new CharacterDirector.CharacterDeathDelegate(HandleCharacterDeath);
                cd.characterSlowedDelegate += new CharacterDirector.CharacterSlowedDelegate(HandleCharacterSlowed);
            }
        }
        StartCoroutine(ActivateWeaponTimer());
    }

    protected IEnumerator ActivateWeaponTimer()
    {
        // Polls every frame until shared network time reaches activationTime, which keeps release
        // in step across clients.
        while (activationTime > PhotonNetwork.time)
            yield return null;
        Activate();
    }

    protected virtual void Activate()
    {
        if(thrownItemImage != null)
        {
            Destroy(thrownItemImage);
        }

        StartCoroutine(CreateWeapons());
    }

    protected virtual IEnumerator CreateWeapons()
    {
        // The first weapon goes out immediately, then each next one after a frame-timed countdown.
        // With 3 weapons at 0.1 s, releases fall at about 0, 0.1 and 0.2 s, each rounded up to
        // whole frames.
        while (weaponPool.Count > 0)
        {
            ActivateOneWeapon();
            creationTimer = creationTime;
            while (creationTimer > 0)
            {
                yield return null;
                creationTimer -= Time.deltaTime;
            }
        }
    }

    protected virtual void ActivateOneWeapon()
    {
        // An entry destroyed elsewhere (for example by CleanUp) is still dequeued but skipped, so
        // the pool keeps draining.
        GameObject weapon = weaponPool.Dequeue();

        if (weapon != null)
        {
            Weapon wc = weapon.GetComponent<Weapon>();
            if (wc != null)
            {
                wc.Activate(ownerCharacterGO);
                SoundController.instance.PlaySound(soundOnActivateEnum, gameObject);
            }
        }
    }

    protected int GetNumberToCreate(int level)
    {
        // With {1, 2, 3}: level 0 or below gives 1, level 1 gives 2, and level 5 gives 3; an empty
        // array throws.
        if (level <= 0)
            return numberToCreateByLevel[0];
        else if (level >= numberToCreateByLevel.Length)
            return numberToCreateByLevel[numberToCreateByLevel.Length - 1];
        else
            return numberToCreateByLevel[level];
    }

    /// <summary>
    /// The level argument is ignored; every level uses the same gap.
    /// </summary>
    protected float GetTimeToCreate(int level)
    {
        return timeBetweenCreation;
    }

    protected virtual void DeactivateOnCharacterAttack()
    {
        // Kind of covers the noob situation that would instantiate the weaponManager but not assigned to group binding
        if (this != null && gameObject != null && photonView.isMine)
            PhotonNetwork.Destroy(this.gameObject);
    }

    protected virtual void HandleCharacterDeath(CharacterDirector cd, ReactionID reaction, float deathTime)
    {
        // Death and slowing both end this weapon use.
        DeactivateOnCharacterAttack();
    }

    protected virtual void HandleCharacterSlowed(CharacterDirector cd, SlowedReactionID reactionID, float duration)
    {
        DeactivateOnCharacterAttack();
    }

    protected virtual void OnDestroy()
    {        
        if (isExiting || ownerDirector == null) //If isExiting or ownerDirector is null (thus start() wasn't ever even called) just return.
            return;

        if (ownerDirector != null)
        {
            ownerDirector.characterDeathDelegate -= new CharacterDirector.CharacterDeathDelegate(HandleCharacterDeath);
            ownerDirector.characterSlowedDelegate -= new CharacterDirector.CharacterSlowedDelegate(HandleCharacterSlowed);
        }

        if (thrownItemImage != null)
        {
            Destroy(thrownItemImage);
        }
    }

    void OnApplicationQuit()
    {
        isExiting = true;
    }

    void PrintAllSoundsNeeded() { 
        // Gathers every sound enum used by this manager and by its weapon prefab, reading the
        // prefab's lists from a fresh instance. It then builds C# source lines that fill a list
        // and store it in allWeaponSounds under this weapon id, and appends them to
        // SoundController.testAllWeaponSoundEnums.
        List<SoundEnum> tempList = new List<SoundEnum>();

        for(int i = 0; i < soundOnFirstSiteEnum.Length; ++i) {
            tempList.Add(soundOnFirstSiteEnum[i]);
        }

        for(int i = 0; i < soundOnActivateEnum.Length; ++i) {
            tempList.Add(soundOnActivateEnum[i]);
        }

        Weapon weaponPrefabScript = (Instantiate(weaponPrefab) as GameObject).GetComponent<Weapon>();

        for(int i = 0; i < weaponPrefabScript.playSoundOnActivate.Length; ++i) {
            tempList.Add(weaponPrefabScript.playSoundOnActivate[i]);
        }

        for(int i = 0; i < weaponPrefabScript.playSoundOnCollideGroundHazard.Length; ++i) {
            tempList.Add(weaponPrefabScript.playSoundOnCollideGroundHazard[i]);
        }

        for(int i = 0; i < weaponPrefabScript.playSoundOnCollideCharacter.Length; ++i) {
            tempList.Add(weaponPrefabScript.playSoundOnCollideCharacter[i]);
        }

        for(int i = 0; i < weaponPrefabScript.playSoundOnAttackCharacter.Length; ++i) {
            tempList.Add(weaponPrefabScript.playSoundOnAttackCharacter[i]);
        }

        for(int i = 0; i < weaponPrefabScript.playSoundOnDestroy.Length; ++i) {
            tempList.Add(weaponPrefabScript.playSoundOnDestroy[i]);
        }

        // The list variable is named after the numeric weapon id, so each weapon's generated block
        // uses a distinct name.
        string listName = "tempList" + (int)weaponID;
        string weaponNumName = "\n//Adding:(" + (int)weaponID + ")" + weaponID.ToString() + "\n";
        weaponNumName = weaponNumName + "List<SoundEnum> " + listName + " = new List<SoundEnum>();\n";

        for(int i = 0; i < tempList.Count; ++i) {
            weaponNumName = weaponNumName + listName + ".Add(SoundEnum." + tempList[i].ToString() + ");\n";
        }
        weaponNumName = weaponNumName + "allWeaponSounds[WeaponID." + weaponID.ToString() + "] = " + listName + ";\n";

        SoundController.instance.testAllWeaponSoundEnums += weaponNumName;
    }

    public virtual System.Collections.Generic.Dictionary<string, System.Object> GetWeaponManagerInfo() {
        System.Collections.Generic.Dictionary<string, System.Object> myJson = new System.Collections.Generic.Dictionary<string, System.Object>();

        myJson[WeaponStatType.timeBetweenCreation.ToString()] = timeBetweenCreation;
        // The level array is stored as is, while the weapon's own stats are nested as an
        // already-serialized JSON string.
        myJson[WeaponStatType.numberToCreateByLevel.ToString()] = numberToCreateByLevel;

        myJson[WeaponStatType.weaponInfo.ToString()] = MiniJSON2.Json.Serialize(weaponPrefab.GetComponent<Weapon>().GetWeaponInfo());

        return myJson;
    }
}
