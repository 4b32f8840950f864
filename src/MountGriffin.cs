/*
 * Implements a dash mount. Activation plays Special1, then starts the attack 0.33 s after
 * activation less network lag. The attack enables the collider for 0.1 s, adds a long boost plus a
 * short strong one, and turns on particles and a trail. StopAttack follows mountAttackDuration
 * later, and dismount comes at mountTotalDuration. When Special1 finishes, the looping Attack
 * animation takes over.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountGriffin : Mount
{
    public ParticleSystem boostPS;
    public TrailRenderer trail;

    public AudioClip[] boostSound;

    public override void Activate(double timeStamp) 
    {
        CooldownTimestamp = new Dictionary<Collider,float>();

        SoundController.instance.PlaySound(activationSound, gameObject);

        mountSprite.PlayAnimation(MountAnimations.Special1, false);

        float offset = 0.33f - (float)((PhotonNetwork.time) - timeStamp);
        // Example: 0.1 s of lag leaves 0.23 s; any lag of 0.33 s or more starts the attack at
        // once.
        if (offset < 0f)
        {
            offset = 0f;
        }

        CancelInvoke();
        Invoke("StartAttack", offset);
        Invoke("StopAttack", offset + mountAttackDuration);
        // Dismount is timed from now, without the lag adjustment.
        Invoke("TimedDismount", mountTotalDuration);
    }


    protected override void StartAttack()
    {
        collider.enabled = true;
        ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost, mountAcceleration, mountTotalDuration);
        // The second modifier is a brief kick on top: with mountBoost 10 it adds 35 at
        // acceleration 100 for 0.1 s.
        ownerPlayer.characterState.AddSpeedModifierLocal(ModifierType.Mount, mountBoost * 3.5f, 100f, 0.1f);

        // Racers can only be hit during the first 0.1 s of the dash.
        Invoke("DisableCollider", 0.1f);

        SoundController.instance.PlaySound(boostSound, gameObject);

        if (boostPS != null)
        {
            boostPS.enableEmission = true;
        }

        if (trail != null)
        {
            trail.enabled = true;
        }
    }

    protected override void StopAttack()
    {
        base.StopAttack();
 
        if (boostPS != null)
        {
            boostPS.enableEmission = false;
        }

        if (trail != null)
        {
            trail.enabled = false;
        }
    }

    protected void DisableCollider()
    {
        collider.enabled = false;
    }

    protected override void AttackCharacter(CharacterDirector player)
    {
        if (player != null)
        {
            // The slow goes through the RPC variant so all clients see it.
            // Only the client that owns the hit racer sends it, so the slow is applied once.
            if (player.photonView.isMine)
            {
                player.characterState.AddSpeedModifierRPC(ModifierType.Debuff, mountSlowAttackAmount, mountSlowAttackDecceleration, mountSlowAttackDuration);
            }

            SoundController.instance.PlaySound(attackCharacterSound, gameObject);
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
        else if (currAni == MountAnimations.Special1)
        {
            // The takeoff animation hands over to the looping Attack animation for the rest of the
            // dash.
            mountSprite.PlayAnimation(MountAnimations.Attack, true);
        }
        else
        {
            mountSprite.PlayAnimation(mountSprite.defaultAnimation, true);
        }
    }
}
