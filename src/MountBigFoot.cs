/*
 * Implements a Big Foot mount that runs boosted with its body collider on, then slams. Activate
 * runs the boost and collider until mountTotalDuration, less network lag, has passed. StopAttack
 * then plays Special2 and marks the mount as slammed. AnimationCompleteHandler chains the rest:
 * the end of Special2 opens the slam collider briefly, plays Special3 with sound and big
 * particles, and the end of Special3 dismounts. Hits before the slam trip the racer and broadcast
 * an RPC that plays Special1 with small particles on every client. Hits after the slam launch the
 * racer backward or forward at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountBigFoot : Mount
{
    public Collider slamCollider;
    public ParticleSystem slamSmallPSPrefab;
    public ParticleSystem slamBigPSPrefab;
    public Transform slamPosition;

    public AudioClip[] slamSound;

    protected bool hasSlammed;

    public override void Activate(double timeStamp) 
    {
        CooldownTimestamp = new Dictionary<Collider,float>();

        hasSlammed = false;

        mountSprite.PlayAnimation(MountAnimations.Run, true);
        // Time left is measured on the shared network clock. For example, with a total of 5 s and
        // activation stamped 0.3 s ago, StopAttack runs after 4.7 s.
        float gapTimer = mountTotalDuration - (float)((PhotonNetwork.time) - timeStamp);

        SoundController.instance.PlaySound(activationSound, gameObject);
        // Clears any StopAttack, DisableCollider or DelayedPS calls still pending from an earlier
        // activation.
        CancelInvoke();
        StartAttack();
        Invoke("StopAttack", gapTimer);
    }

    protected override void StartAttack()
    {
        collider.enabled = true;
        // The boost lasts the full mountTotalDuration, not the lag-adjusted gapTimer.
        ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration);
    }

    protected override void StopAttack()
    {
        collider.enabled = false;

        mountSprite.PlayAnimation(MountAnimations.Special2, false);
        hasSlammed = true;
    }

    protected override void DismountedHandler(CharacterDirector owner)
    {
        CancelInvoke();

        if (dismountPS != null)
        {
            Instantiate(dismountPS, transform.position, Quaternion.identity);
        }
        SoundController.instance.PlaySound(SoundEnum.MonsterDisappear, ownerPlayer.gameObject, 1.0f);

        ownerPlayer.characterState.speedModifier.ResetSpeedModifier(ModifierType.Mount);
    }

    protected override void AttackCharacter(CharacterDirector player)
    {
        // A hit is resolved only on the client that owns the hit racer.
        if (player == null || !player.photonView.isMine)
        {
            return;
        }

        // Big Foot knocks the player in a random direction
        if (hasSlammed)
        {
            // reactionID is set on the mount just before the mount is passed to AttackCharacter;
            // each direction has a 50% chance.
            if (Random.value < 0.5f)
            {
                reactionID = ReactionID.LaunchBack;
                player.characterState.AttackCharacter(this, 1f);
            }
            else
            {
                reactionID = ReactionID.LaunchForward;
                player.characterState.AttackCharacter(this, 1f);
            }
        }
        else
        {
            SoundController.instance.PlaySound(attackCharacterSound, gameObject);

            player.characterState.SlowCharacter(SlowedReactionID.Trip, player.transform.position, 0.6f);
        }
        
        // Only pre-slam trips are broadcast. param[0] carries the rider's view ID and param[1]
        // carries the tag that InvokeMountMethod matches.
        if (player != null &&
            ! hasSlammed)
        {
            string[] param = { ownerPlayer.photonView.viewID.ToString(), "BigFoot" };
            player.photonView.RPC("InvokeMountMethod", PhotonTargets.All, param);
        }
    }

    public override void InvokeMountMethod(string[] param)
    {
        if (param.Length >= 2 && param[1] == "BigFoot")
        {
            // Runs on every client that receives the RPC, playing the grab animation and spawning
            // the small particles 0.1 s later.
            mountSprite.PlayAnimation(MountAnimations.Special1, false);

            Invoke("DelayedPS", 0.1f);
        }
    }

    protected override void AnimationCompleteHandler(int startFrame, int endFrame)
    {
        MountAnimations currAni = mountSprite.currentAnimation;

        if (currAni == MountAnimations.JumpCrest ||
            currAni == MountAnimations.JumpDouble)
        {
            mountSprite.PlayAnimation(MountAnimations.JumpFall, true);
        }
        else if (currAni == MountAnimations.Special2)
        {
            // The slam collider is open for about 0.1 s, until DisableCollider runs.
            if (slamCollider != null)
            {
                slamCollider.enabled = true;
            }

            Invoke("DisableCollider", 0.1f);

            mountSprite.PlayAnimation(MountAnimations.Special3, false);

            SoundController.instance.PlaySound(slamSound, gameObject);

            Instantiate(slamBigPSPrefab, slamPosition.position, Quaternion.identity);
        }
        else if (currAni == MountAnimations.Special3)
        {
            // The end of Special3 finishes the slam sequence by dismounting.
            TimedDismount();
        }
        else
        {
            // Every other finished animation, including JumpLand and Special1, returns to the
            // sprite's looping default.
            mountSprite.PlayAnimation(mountSprite.defaultAnimation, true);
        }
    }

    protected void DisableCollider()
    {
        if (slamCollider != null)
        {
            slamCollider.enabled = false;
        }
    }

    private void DelayedPS()
    {
        Instantiate(slamSmallPSPrefab, slamPosition.position, Quaternion.identity);
    }
}
