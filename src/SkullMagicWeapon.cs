/*
 * Drives a homing skull projectile that bobs its particle object on a sine wave, curses and slows
 * the characters it touches, and explodes on its intended target. Activate shows the particle
 * object and restarts the trail. Hitting the target sets the attached and collided flags and
 * starts a delayed explosion, while other characters are only tripped. Once attached, Update pins
 * the projectile to the target until ExplodeSoon runs the area attack and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkullMagicWeapon : HomingWeapon {
    public float attackRadius = 6f;
    /// <summary>
    /// attached makes Update follow the target, and collided blocks any further collision handling
    /// once the target is hit.
    /// </summary>
    bool attached, collided;
    public float spinSpeed = 10f;
    public float sinSpeed = 10f;
    float verticalDivergence = 1f;
    float sinTimer;
    public GameObject psObj;
    public ParticleSystem ps, cursePS;
    public TrailRenderer trail;
    public float timeBeforeDeath = 2f;
    protected Color hitColor = new Color(0.3f, 0.3f, 0.3f);

    // Called every frame
    protected override void Update() {
        base.Update();
        if (attached && characterToAttack != null) {
            transform.position = characterToAttack.transform.position;
        }
        if (psObj != null) {
            // sinTimer grows by sinSpeed radians per second, so with the default 10 one cycle
            // takes about 0.63 s and the offset swings between plus and minus verticalDivergence.
            sinTimer += Time.deltaTime * sinSpeed;
            psObj.transform.parent = gameObject.transform;
            // z is forced to 0 whatever the projectile's own depth.
            psObj.transform.position = new Vector3(gameObject.transform.position.x,
                                                   gameObject.transform.position.y + Mathf.Sin(sinTimer) * verticalDivergence, 0);
        }
    }

    public override void Activate(GameObject characterGO, GameObject characterToAttack) {
        base.Activate(characterGO, characterToAttack);
        if (psObj != null)
            psObj.gameObject.SetActive(true);
        StartCoroutine(SetTrailActive());
    }

    IEnumerator SetTrailActive() {
        // The trail is hidden for one frame, then shown again and parented to psObj, so it moves
        // with the bobbing particle object.
        trail.gameObject.SetActive(false);
        yield return null;
        trail.gameObject.SetActive(true);
        trail.gameObject.transform.parent = psObj.transform;
    }

    protected override void OnCollideCharacter(GameObject characterGO) {
        if (collided)
            return;
        SoundController.instance.PlaySound(playSoundOnCollideCharacter, transform.position);
        // Only the intended target stops the projectile. collided stays false for other
        // characters, so each later contact with one is handled again.
        if (characterGO == characterToAttack) {
            psObj.gameObject.SetActive(false);
            attached = true;
            collided = true;
            StartCoroutine("ExplodeSoon");
        }
        if(cursePS != null) {
             Vector3 pos= characterGO.transform.position;
            // The curse effect is placed at a fixed depth and parented to the character, so it
            // follows them.
            pos.z = -0.75f;
            ParticleSystem curseObj = Instantiate(cursePS, pos, Quaternion.identity) as ParticleSystem;
            curseObj.gameObject.transform.parent = characterGO.transform;
        }
        // The character's director is looked up by its Photon view ID in the race's player list.
        CharacterDirector angerDirector = RaceController.instance.playerList[characterGO.GetPhotonView().viewID];
        if (angerDirector != null) {
            if (characterGO == characterToAttack) {
                // The target's debuff and grey tint last timeBeforeDeath, the same delay
                // ExplodeSoon waits before exploding.
                angerDirector.characterState.AddSpeedModifierRPC(ModifierType.Debuff, slowAmount, deccelerationRate, timeBeforeDeath);
                angerDirector.characterColor.ChangeColor(hitColor, timeBeforeDeath, 1f, true);
            }
            else
                angerDirector.characterState.SlowCharacter(SlowedReactionID.Trip, transform.position, slowDuration);
        }
    }

    IEnumerator ExplodeSoon() {
        yield return new WaitForSeconds(timeBeforeDeath);
        if (explosionPS != null)
            Instantiate(explosionPS, transform.position, Quaternion.identity);
        DoAOEAttack();
        Destroy(gameObject);
    }

    protected void DoAOEAttack() {
        // play explosion particles
        if (explosionPS != null)
            Instantiate(explosionPS, transform.position, Quaternion.identity);
        // Every collider within attackRadius (6 by default) is checked, and only those tagged
        // Character are attacked.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, attackRadius);
        foreach (Collider collider in hitColliders) {
            if (collider.gameObject.tag == "Character") {
                // When the target is the local player, the camera shakes once for each character
                // hit.
                if(characterToAttack != null && characterToAttack.GetComponent<CharacterDirector>() == RaceController.instance.localPlayerDirector)        
                    ShakeCamera(1f, 2f);
                AttackCharacter(collider.gameObject);
              }
        }
    }
}
