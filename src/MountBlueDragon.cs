/*
 * Implements an ice-breath mount. StartAttack spawns a copy of the breath particles and casts a
 * ray every 0.05 s along a fixed direction from the mouth onto layer 11. Each hit places an ice
 * patch owned by the rider, skipping spots within 1 unit of the previous patch. StopAttack
 * detaches the particles, lets them destroy themselves and stops the patches. A hit racer has its
 * actions disabled on its owner's client, and an RPC makes every client freeze it with a large
 * negative speed modifier and a tint.
 */
using UnityEngine;

public class MountBlueDragon : Mount
{
    public ParticleSystem attackPS;
    public GameObject icePatchPrefab;
    public Transform mouthPosition;
    public Color freezeColor;

    public AudioClip breathSound;

    protected Vector3 attackVector;
    protected float attackDistance = 5f;
    protected float attackAngle = 235f;
    protected float timeBetweenIcePatches = 0.05f;
    protected Vector2 lastIcePosition = Vector2.zero;

    protected ParticleSystem attackPSTemp;

    /// <summary>
    /// Layer 11 is the same layer MountCamelGoo treats as ground.
    /// </summary>
    protected int layerMask = 1 << 11;

    protected override void Awake()
    {
        base.Awake();

        // Vector3.up is rotated 235° about z, giving roughly (0.82, -0.57, 0): down and to the
        // right. It is computed once in world space.
        attackVector = Quaternion.Euler(0f, 0f, attackAngle) * Vector3.up;
    }

    protected override void StartAttack()
    {
        base.StartAttack();

        SoundController.instance.PlaySound(breathSound, gameObject);

        // The copy starts at the template's position, then after 0.01 s is moved under the rider's
        // character sprite so it follows the rider.
        attackPSTemp = Instantiate(attackPS) as ParticleSystem;
        attackPSTemp.transform.parent = attackPS.transform;
        attackPSTemp.transform.localPosition = Vector3.zero;
        attackPSTemp.playOnAwake = true;
        attackPSTemp.Play();

        Invoke("ParentPSToCharacter", 0.01f);

        // The first patch is tried at once, then every 0.05 s until StopAttack cancels it.
        InvokeRepeating("CreateIcePatch", 0f, timeBetweenIcePatches);
    }

    protected void ParentPSToCharacter()
    {
        if (attackPSTemp != null)
        {
            attackPSTemp.transform.parent = ownerPlayer.characterAnimation.characterLWFSprite.transform;
        }
    }

    protected override void StopAttack()
    {
        base.StopAttack();

        if (attackPSTemp != null)
        {
            attackPSTemp.transform.parent = null;
            // The breath prefab must carry an AutoDestroyObject component, because GetComponent is
            // dereferenced without a check.
            attackPSTemp.GetComponent<AutoDestroyObject>().enabled = true;
            attackPSTemp.Stop();
        }

        CancelInvoke("CreateIcePatch");
    }

    protected override void AttackCharacter(CharacterDirector player)
    {
        if (player == null || !player.photonView.isMine)
        {
            return;
        }

        // Disabling actions runs on the client that owns the hit racer; the freeze and tint are sent
        // to all clients.
        player.DisableActions(mountAttackDuration, true, true, true);

        SoundController.instance.PlaySound(attackCharacterSound, gameObject);

        string[] param = new string[] { ownerPlayer.photonView.viewID.ToString(), "BlueDragonAttack", player.photonView.viewID.ToString() };
        player.photonView.RPC("InvokeMountMethod", PhotonTargets.All, param);
    }

    public override void InvokeMountMethod(string[] param)
    {
        // param[2] is the hit racer's view ID and is looked up in the race's player list; an
        // unknown ID does nothing.
        if (param.Length > 2 && param[1] == "BlueDragonAttack")
        {
            int playerId = System.Convert.ToInt32(param[2]);
            CharacterDirector targetPlayer = null;
            if (RaceController.instance.playerList.ContainsKey(playerId))
            {
                targetPlayer = RaceController.instance.playerList[playerId];
            }
            if (targetPlayer != null)
            {
                // The speed and acceleration modifiers are both -100000 for mountAttackDuration,
                // far past any normal value.
                targetPlayer.characterState.AddSpeedModifierLocal(ModifierType.Debuff, -100000f, -100000f, mountAttackDuration);
                targetPlayer.characterColor.ChangeColor(freezeColor, mountAttackDuration, 2.0f, true);
            }
        }
    }

    protected void CreateIcePatch()
    {
        Ray ray = new Ray(mouthPosition.position, attackVector);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, attackDistance, layerMask))
        {
            Vector3 iceCrystalPosition = hit.point;
            iceCrystalPosition.z = GHConst.WEAPON_ZEDS[0];

            // Example: a previous patch at (3, 0) and a new hit at (3.8, 0) give a squared
            // distance of 0.64, so the hit is skipped. Because lastIcePosition starts at the
            // origin, a first hit within 1 unit of the origin is skipped too.
            if (((Vector2)iceCrystalPosition - lastIcePosition).sqrMagnitude < 1f)
            {
                // We got a collider close to our previous ice spot
                return;
            }

            Quaternion iceCrystalQuaternion = hit.collider.transform.rotation;

            GameObject iceCrystal = Instantiate(icePatchPrefab, iceCrystalPosition, iceCrystalQuaternion) as GameObject;
            if (iceCrystal != null)       
            {
                StagePads padScript = iceCrystal.GetComponent<StagePads>();
                if (padScript != null)
                {
                    padScript.SetOwner(ownerPlayer.characterState);
                }

                // Parenting to the hit object makes the patch move with that ground piece.
                iceCrystal.transform.parent = hit.transform;

                if (hit.collider.tag == "StageGroundEdge")
                {
                    // On edge pieces the patch is lifted to a local height equal to the collider's
                    // world half-height, keeping its own z.
                    iceCrystal.transform.localPosition = Vector3.up * hit.collider.bounds.extents.y + Vector3.forward * iceCrystal.transform.localPosition.z;
                }

                // The position recorded is the one after any edge adjustment, for the next spacing
                // check.
                lastIcePosition = iceCrystal.transform.position;
            }
        }
    }
}
