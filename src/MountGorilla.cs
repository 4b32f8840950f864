/*
 * Adds a Gorilla mount that runs the base attack and then tells every client to play the Special1
 * animation.
 */
using UnityEngine;

public class MountGorilla : Mount
{
    protected override void AttackCharacter(CharacterDirector player)
    {
        base.AttackCharacter(player);

        // The RPC goes out only when a racer was passed in.
        if (player != null)
        {
            string[] param = { ownerPlayer.photonView.viewID.ToString(), "PlayGorillaAttack" };
            player.photonView.RPC("InvokeMountMethod", PhotonTargets.All, param);
        }
    }

    public override void InvokeMountMethod(string[] param)
    {
        if (param.Length >= 2 && param[1] == "PlayGorillaAttack")
        {
            mountSprite.PlayAnimation(MountAnimations.Special1, false);
        }
    }
}
