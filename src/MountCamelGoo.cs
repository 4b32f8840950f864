/*
 * Controls one goo blob that falls under its own gravity and becomes a ground hazard on landing.
 * Until InitializeGoo sets isFalling, the blob does not move. Once falling, it accelerates
 * downward and destroys itself after dropping 100 units below its spawn height. Touching layer 11
 * ends the fall, snaps the blob onto the surface below and parents it there. Touching another
 * living, non-invincible racer while falling splashes and tints that racer, routes the hit through
 * the mount's GooSlowAttack and destroys the blob. After landing, racers entering or leaving only
 * trigger particle effects here.
 */
using UnityEngine;

public class MountCamelGoo : MonoBehaviour 
{
    public tk2dSprite FallingSprite;
    public tk2dSprite HazardSprite;
    public GameObject splashPSPrefab;
    public StagePads padScript;
    public Color tarColor;

    public AudioClip[] gooSplashSound;

    protected float gravity = 100f;
    protected Vector3 velocity = Vector3.zero;
    protected float maxDistance = 100f;
    protected float spawnY;

    protected bool isFalling;
    protected CharacterDirector owner;
    protected MountCamel mountScript;

    protected int layerMask = 1 << 11;

    public GameObject SlowPSEnter;
    public GameObject SlowPS;
    public GameObject SlowPSExit;

    public float chanceOfDropSound = 1f;

    public void InitializeGoo(CharacterDirector cd, MountCamel mountScript)
    {
        owner = cd;
        this.mountScript = mountScript;
        // padScript must be assigned on the prefab, and the pad is given the rider's state as its
        // owner.
        padScript.SetOwner(cd.characterState);
        isFalling = true;
    }

    void Awake()
    {
        FallingSprite.gameObject.SetActive(true);
        HazardSprite.gameObject.SetActive(false);
        // Awake runs during Instantiate, so spawnY is the spawn height that the fall distance is
        // measured from.
        spawnY = transform.position.y;
        // Each blob's falling sprite gets a random scale between 1 and 2.
        FallingSprite.scale = Vector3.one * Random.Range(1f, 2f);
    }

    void Update()
    {
        if (isFalling)
        {
            // The fall uses explicit integration: after 0.5 s the velocity is about 50 downward,
            // and the 100-unit limit is reached after about 1.4 s.
            velocity += Vector3.down * gravity * Time.deltaTime;

            transform.position += velocity * Time.deltaTime;

            if (transform.position.y < spawnY - maxDistance)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (isFalling)
        {
            if (collider.gameObject.layer == 11)    // Ground
            {
                isFalling = false;
                TurnToHazard(collider.gameObject);
            }
            else if (collider.tag == "Character")
            {
                CharacterDirector cd = collider.GetComponent<CharacterDirector>();
                // The rider, dead racers and invincible racers pass through the falling blob
                // untouched.
                if (cd != null &&
                    cd != owner && 
                    cd.characterState.characterLife != CharacterLife.Dead && 
                    cd.characterState.invincibilityTimer <= 0f)
                {
                    Instantiate(splashPSPrefab, collider.transform.position, Quaternion.identity);
                    // The tint lasts the mount's mountSlowAttackDuration.
                    cd.characterColor.ChangeColor(tarColor, mountScript.mountSlowAttackDuration, 2.0f, true);
                    
                    mountScript.GooSlowAttack(collider);

                    Destroy(gameObject);
                }
            }

            // The splash sound rolls on every trigger entered while falling, including ground and
            // racer hits.
            if (Random.Range(0f, 1f) <= chanceOfDropSound)
            {
                SoundController.instance.PlaySound(gooSplashSound, gameObject);
            }
        }
        else if (collider.tag == "Character")
        {
            CharacterDirector cd = collider.GetComponent<CharacterDirector>();
            if (cd != null &&
                cd != owner &&
                cd.characterState.characterLife != CharacterLife.Dead &&
                cd.characterState.invincibilityTimer <= 0f)
            {
                // On a landed blob, an entering racer only spawns the enter particles.
                GameObject SlowPSEnterTemp = Instantiate(SlowPSEnter, cd.transform.position, Quaternion.identity) as GameObject;
            }
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (isFalling)
        {
            
        }
        else 
        {
            if (collider.tag == "Character")
            {
                CharacterDirector cd = collider.GetComponent<CharacterDirector>();
                if (cd != null &&
                    cd != owner &&
                    cd.characterState.characterLife != CharacterLife.Dead &&
                    cd.characterState.invincibilityTimer <= 0f)
                {
                    float heightDifference = cd.transform.position.y - transform.position.y;
                    // Exit particles appear only when the racer is more than 0.5 above the blob,
                    // at the blob's height under the racer.
                    if (heightDifference > 0.5f)
                    {
                        Vector3 spawnPosition = cd.transform.position;
                        spawnPosition.y = transform.position.y;

                        GameObject SlowPSExitTemp = Instantiate(SlowPSExit, spawnPosition, Quaternion.identity) as GameObject;
                    }
                }
            }
        }
    }

    protected void TurnToHazard(GameObject collidedGround)
    {
        FallingSprite.gameObject.SetActive(false);
        HazardSprite.gameObject.SetActive(true);

        // The ray starts 2 units above the blob and reaches 10 units, so it finds layer-11 ground
        // up to 8 units below.
        Ray ray = new Ray(transform.position + Vector3.up * 2f, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10f, layerMask))
        {
            transform.position = hit.point;
            transform.rotation = hit.collider.transform.rotation;
            transform.parent = hit.transform;

            if (hit.collider.tag == "StageGroundEdge")
            {
                // On edge pieces the blob is lifted to a local height equal to the collider's
                // world half-height, keeping its own z.
                transform.localPosition = Vector3.up * hit.collider.bounds.extents.y + Vector3.forward * transform.localPosition.z;
            }

            Instantiate(splashPSPrefab, transform.position, Quaternion.identity);
        }
        else
        {
            // With no ray hit, the blob stays where it is but follows the ground it touched.
            transform.parent = collidedGround.transform;
        }
    }
}
