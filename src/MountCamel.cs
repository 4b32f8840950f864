/*
 * Implements a goo-spitting mount that runs boosted and dismounts after mountTotalDuration. It
 * schedules weaponsToCreate goo drops, 0.05 s apart, starting 0.5 s after activation on the
 * network clock. Each drop is handed the rider and this mount. A drop that hits a racer calls back
 * into GooSlowAttack, which feeds the collider into this mount's own trigger handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountCamel : Mount
{
    public GameObject weaponPrefab;
    public Transform FirePosition;
    public ParticleSystem WeaponCreationPS;

    public int weaponsToCreate;

    public AudioClip[] createWeaponSounds;

    public float chanceToPlayCreateSound = 1f;

    protected float timeBetweenWeapons = 0.05f;

    public override void Activate(double timeStamp) 
    {
        CooldownTimestamp = new Dictionary<Collider,float>();

        SoundController.instance.PlaySound(activationSound, gameObject);
        mountSprite.PlayAnimation(MountAnimations.Run, true);

        CancelInvoke();
        Invoke("TimedDismount", mountTotalDuration);

        ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration);

        // Example: 0.2 s of lag gives an offset of 0.3, so drops come at 0.3, 0.35 and so on. With
        // 0.6 s of lag the offset is -0.1, and the first three drops all clamp to 0.
        float offset = 0.5f - (float)((PhotonNetwork.time) - timeStamp);
        for(int i = 0; i < weaponsToCreate; i++)
        {
            float time = offset + timeBetweenWeapons * i;
            if (time < 0f)
            {
                time = 0f;
            }
            Invoke("CreateWeapon", time);
        }
    }

    protected void CreateWeapon()
    {
        Vector3 weaponPosition = FirePosition.position;
        weaponPosition.z = GHConst.WEAPON_ZEDS[0];

        GameObject weapon = Instantiate(weaponPrefab, weaponPosition, Quaternion.identity) as GameObject;

        if (weapon != null)
        {
            if (Random.Range(0f, 1f) <= chanceToPlayCreateSound)
            {
                SoundController.instance.PlaySound(createWeaponSounds, gameObject);
            }

            // The weapon prefab must carry MountCamelGoo, because the component is dereferenced
            // without a check.
            weapon.GetComponent<MountCamelGoo>().InitializeGoo(ownerPlayer, this);

            WeaponCreationPS.Play();
        }
    }

    protected override void AttackCharacter(CharacterDirector player)
    {
        if (player == null ||
            !player.photonView.isMine)
        {
            return;
        }

        SoundController.instance.PlaySound(attackCharacterSound, gameObject);

        // This covers a racer touching the mount itself, which is resolved only on that racer's
        // owning client.
        player.characterState.AttackCharacter(this, 1f);
    }

    public void GooSlowAttack(Collider collider)
    {
        // Passes the goo's collider to this mount's OnTriggerEnter as though the racer had touched
        // the mount.
        OnTriggerEnter(collider);
    }
}
