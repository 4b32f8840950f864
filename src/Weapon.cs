/*
 * Base behaviour for one weapon object. Awake keeps it hidden with its collider off. Initialize
 * sets its level, damage, star bonus and owner view id, and must run before Activate. Activate
 * places it beside the owner character, shows its visuals at a depth chosen by its z order, and
 * starts simulation. Trigger and collision events are routed by the other object's tag to virtual
 * callbacks. Those callbacks spawn or play particle effects and sounds, and for characters apply
 * an attack on the client that owns the hit character. A static isExiting flag suppresses destroy
 * effects during quit or cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon : MonoBehaviour {
    // Initialization variables
    public WeaponID weaponID;
    public bool collideOwner = false;
    public ReactionID reactionID;

    //Slow (deceleration) weapons.
    public bool isSlowWeapon = false;       //If false, then defaults to just killing character.
    public SlowedReactionID slowedReactionID;
    public float slowAmount;
    public float deccelerationRate;          //Time till full speed back.
    public float slowDuration;               //Duration slowed.

    public WeaponZOrder weaponZOrder;

    public GameObject weaponVisualsGO;
    public Collider weaponCollider;

    // Particle systems to attach
    public GameObject CreatePSOnCharacterHit;
    public GameObject CreatePSOnCharacterAttack;
    public GameObject CreatePSOnHitGroundOrHazard;
    public GameObject CreatePSOnDestoy;

    public UnityEngine.ParticleSystem PlayPSOnCharacterHit;
    public UnityEngine.ParticleSystem PlayPSOnCharacterAttack;
    public UnityEngine.ParticleSystem PlayPSOnHitGroundOrHazard;

    protected bool simulate = false;
    protected WeaponManager creatingWeaponManager;

    // final stat
    public int weaponLevel { get; protected set; }
    public int damage { get; protected set; }
    public float starBonus { get; protected set; }
    public int ownerViewID { get; protected set; }

    protected virtual void Awake() {
        // Weapons are created ahead of use, so they stay invisible and non-colliding until
        // Activate; weaponCollider must be assigned or this line throws.
        if (weaponVisualsGO != null)
            weaponVisualsGO.SetActive(false);
        weaponCollider.enabled = false;
    }

    #region Weapon Controll
    public virtual void Initialize(WeaponManager creatingWeaponManager, int ownerViewID, int weaponLevel)
    {
        this.ownerViewID = ownerViewID;
        this.creatingWeaponManager = creatingWeaponManager;
        this.weaponLevel = weaponLevel;

        // Damage is simply the level, so level 3 gives damage 3; the star bonus comes from shop
        // data for this weapon id at that level.
        this.damage = weaponLevel;
        this.starBonus = WeaponShopModel.instance.GetWeaponInfo(weaponID).GetWeaponStarBonusesAtLevel(weaponLevel);
    }

    public Vector3 spawnOffset = new Vector3(1f, 1f, 0f);
    public virtual void Activate(GameObject characterGO) {


        // With the default offset (1, 1, 0), the weapon appears one unit right of and one unit
        // above the character's origin.
        transform.position = characterGO.transform.position + spawnOffset;

        //Weapon Z-ed to char or whole stage.
        if (weaponVisualsGO != null)
        {
            weaponVisualsGO.SetActive(true);
            SetWeaponZOnActivate(weaponVisualsGO, characterGO);
        }

        weaponCollider.enabled = true;
        simulate = true;

        //Play sound.
        SoundController.instance.PlaySound(playSoundOnActivate, gameObject);
    }

    protected void SetWeaponZOnActivate(GameObject weaponVisualGO, GameObject characterGO)
    {
        // Stage, InfrontAll and BehindStage take an absolute z from WEAPON_ZEDS, indexed by the
        // enum value. Every other order adds that entry to the z of the character's centre point,
        // so the weapon sorts relative to that character.
        if (weaponZOrder == WeaponZOrder.Stage || weaponZOrder == WeaponZOrder.InfrontAll || weaponZOrder == WeaponZOrder.BehindStage)
        {
            Vector3 navePos = new Vector3(weaponVisualGO.transform.position.x, weaponVisualGO.transform.position.y,
                GHConst.WEAPON_ZEDS[(int)weaponZOrder]);
            weaponVisualGO.transform.position = navePos;
        }
        else
        {
            Vector3 navePos = new Vector3(weaponVisualGO.transform.position.x, weaponVisualGO.transform.position.y,
                         characterGO.GetComponent<CharacterDirector>().centerPoint.position.z + GHConst.WEAPON_ZEDS[(int)weaponZOrder]);

            weaponVisualGO.transform.position = navePos;
        }
    }

    public float killTime = 3f;
    public float maxPlayDistance = 27f;
    /// <summary>
    /// Static and shared by every weapon; set by OnApplicationQuit and by WeaponController.CleanUp,
    /// and read in OnDestroy.
    /// </summary>
    public static bool isExiting = false;

    /// <summary>
    /// The base only gates on simulate, which Activate sets; subclasses override this for per-frame
    /// movement.
    /// </summary>
    protected virtual void Update() {
        if (!simulate)
            return;
    }
    #endregion

    protected virtual void OnTriggerEnter(Collider collider)
    {
        // Characters are hit only when collideOwner is set or their view id differs from the
        // owner's, so by default a weapon passes through its own thrower. Here StageGroundEdge
        // counts as ground, while OnCollisionEnter sends it to OnCollideOther.
        string tag = collider.gameObject.tag;
        if (tag == "Character")
        {
            if (collideOwner || collider.gameObject.GetPhotonView().viewID != ownerViewID)
                OnCollideCharacter(collider.gameObject);
        }
        else if (tag == "Ground" || tag == "StageGround" || tag == "StageGroundEdge")
            OnCollideGround(collider.gameObject);
        else if (tag == "Hazard")
            OnCollideHazard(collider.gameObject);
        else
            OnCollideOther(collider.gameObject);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        string tag = collision.gameObject.tag;
        if (tag == "Character")
        {
            if (collideOwner || collision.gameObject.GetPhotonView().viewID != ownerViewID)
                OnCollideCharacter(collision.gameObject);
        }
        else if (tag == "Ground" || tag == "StageGround")
            OnCollideGround(collision.gameObject);
        else if (tag == "Hazard")
            OnCollideHazard(collision.gameObject);
        else
            OnCollideOther(collision.gameObject);
    }

    public void ReportWeaponAttack(int hitCharacterViewID)
    {
        // Exits when the owner character is gone or has no photon view. Otherwise it sends
        // ReportWeaponHit to all clients with the weapon id, the star bonus cut to an int (2.7
        // becomes 2) and the hit character's view id.
        GameObject ownerGO = RaceController.instance.GetCharacterGOByViewID(ownerViewID);

        if (ownerGO == null || ownerGO.GetPhotonView() == null)
            return;

        RaceController.instance.GetCharacterGOByViewID(ownerViewID).GetPhotonView().RPC("ReportWeaponHit", PhotonTargets.All, (int)weaponID, (int)starBonus, (int)hitCharacterViewID);
    }

    #region Callbacks

    /// <summary>
    /// Order of effects on a character hit: impact particles, hit sound, then the attack itself,
    /// which rechecks the owner rule.
    /// </summary>
    protected virtual void OnCollideCharacter(GameObject characterGO) {
        PlayHitChracterPS(characterGO, transform.position);

        SoundController.instance.PlaySound(playSoundOnCollideCharacter, transform.position);

        AttackCharacter(characterGO);
    }

    protected virtual void OnCollideGround(GameObject groundGO) {
        PlayHitGroundOrHazardPS(groundGO, transform.position);
    }

    protected virtual void OnCollideHazard(GameObject hazardGO) {
        PlayHitGroundOrHazardPS(hazardGO, transform.position);
    }

    protected virtual void OnCollideOther(GameObject otherGO) {
    }

    protected virtual void OnDestroy()
    {
        // Removes this weapon from the controller's list so it does not hold destroyed entries;
        // sound and particles are skipped while isExiting is true.
        WeaponController.instance.UnregisterWeapon(this);

        if (!isExiting)
        {
            SoundController.instance.PlaySound(playSoundOnDestroy, transform.position);

            PlayOnDestroyPS(transform.position);
        }
    }

    #endregion

    #region Actions
    protected virtual void AttackCharacter(GameObject characterGO) {
        // Bails out on a missing object or photon view, since both view id comparisons below
        // dereference it.
        if (characterGO == null || characterGO.gameObject == null || characterGO.gameObject.GetPhotonView() == null)
            return;

        if (collideOwner || characterGO.gameObject.GetPhotonView().viewID != ownerViewID)
        {
            PlayAttackCharacterPS(characterGO, transform.position);

            // Only the client owning the hit character's view applies the attack, so the reaction
            // runs once across the network, at factor 1.0, through the director found in the race
            // controller's player list.
            if (characterGO.GetPhotonView().isMine)
            {
                if (RaceController.instance.playerList.ContainsKey((int)characterGO.GetPhotonView().viewID))
                {
                    CharacterDirector cd = RaceController.instance.playerList[(int)characterGO.GetPhotonView().viewID];

                    if (cd != null)
                    {
                        cd.characterState.AttackCharacter(this, 1.0f);
                    }
                }
            }
        }
    }
    #endregion

    #region PS Play and Creation Binding

    protected virtual void PlayHitChracterPS(GameObject characterGO, Vector3 position)
    {
        if (CreatePSOnCharacterHit != null)
        Instantiate(CreatePSOnCharacterHit, position, Quaternion.identity);

        if (PlayPSOnCharacterHit!=null)
        PlayPSOnCharacterHit.Play();
    }

    protected virtual void PlayAttackCharacterPS(GameObject characterGO, Vector3 position)
    {
        if (CreatePSOnCharacterAttack != null)
        Instantiate(CreatePSOnCharacterAttack, position, Quaternion.identity);

        if (PlayPSOnCharacterAttack != null)
            PlayPSOnCharacterAttack.Play();

        SoundController.instance.PlaySound(playSoundOnAttackCharacter, transform.position);
    }

    protected virtual void PlayHitGroundOrHazardPS(GameObject groundGO, Vector3 position)
    {
        if (CreatePSOnHitGroundOrHazard != null)
        Instantiate(CreatePSOnHitGroundOrHazard, position, Quaternion.identity);

        if (PlayPSOnHitGroundOrHazard!=null)
            PlayPSOnHitGroundOrHazard.Play();

        SoundController.instance.PlaySound(playSoundOnCollideGroundHazard, transform.position);
    }

    protected virtual void PlayOnDestroyPS(Vector3 position)
    {
        if(CreatePSOnDestoy!=null)
        Instantiate(CreatePSOnDestoy, position, Quaternion.identity);
    }

    #endregion


    public SoundEnum[] playSoundOnActivate;
    public SoundEnum[] playSoundOnCollideGroundHazard;
    public SoundEnum[] playSoundOnCollideCharacter;
    public SoundEnum[] playSoundOnAttackCharacter;
    public SoundEnum[] playSoundOnDestroy;

    private void OnApplicationQuit()
    {
        isExiting = true;
    }

    #region For Editor Weapon Creation
    public virtual System.Collections.Generic.Dictionary<string, System.Object> GetWeaponInfo()
    {
        System.Collections.Generic.Dictionary<string, System.Object> myJson = new System.Collections.Generic.Dictionary<string, System.Object>();

        myJson[WeaponStatType.isSlowWeapon.ToString()] = isSlowWeapon;

        if (isSlowWeapon)
        {
            myJson[WeaponStatType.slowAmount.ToString()] = slowAmount;
            myJson[WeaponStatType.deccelerationRate.ToString()] = deccelerationRate;
            myJson[WeaponStatType.slowDuration.ToString()] = slowDuration; 
        }
        else
        {
            myJson[WeaponStatType.killTime.ToString()] = killTime;
        }

        return myJson;
    }
    #endregion

    protected void ShakeCamera(float intensity, float decay)
    {
        // Shakes only when the camera is within maxPlayDistance on x; with the default of 27, a
        // weapon at x 30 and a camera at x 0 gives no shake.
        if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) < maxPlayDistance)
            MainCameraScript.instance.shakeCamera(intensity, decay);
    }
}
