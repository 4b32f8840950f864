/*
 * Implements a fire-breath mount whose particles are handled like the ice dragon's. When useDelay
 * is set, as it is by default, a hit sends an RPC that makes every client slow the racer, darken
 * it and attach fire particles for mountSlowAttackDuration. The hit also adds a DelayAttackScript
 * to the racer, given this mount and killAfter, and disables some of the racer's actions. Both the
 * script and the fire object go on the racer's DestroyOnDeathList. With useDelay cleared, the base
 * attack is used.
 */
using UnityEngine;

public class MountFireDragon : Mount
{
    public ParticleSystem attackPS;
    public GameObject attachFirePSPrefab;

    public AudioClip breathSound;

    protected bool useDelay = true;
    /// <summary>
    /// The dark grey tint is applied to a burned racer.
    /// </summary>
    protected Color burnedColor = new Color(0.3f, 0.3f, 0.3f);
    protected float killAfter = 1f;

    protected ParticleSystem attackPSTemp;


    protected override void StartAttack()
    {
        base.StartAttack();

        SoundController.instance.PlaySound(breathSound, gameObject);

        // The copy starts at the template's position, then after 0.01 s is moved under the rider's
        // character sprite.
        attackPSTemp = Instantiate(attackPS) as ParticleSystem;
        attackPSTemp.transform.parent = attackPS.transform;
        attackPSTemp.transform.localPosition = Vector3.zero;
        attackPSTemp.playOnAwake = true;
        attackPSTemp.Play();

        Invoke("ParentPSToCharacter", 0.01f);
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
    }

    protected override void AttackCharacter(CharacterDirector player)
    {
        if (useDelay)
        {
            string[] param = { ownerPlayer.photonView.viewID.ToString(), "FireDragon", player.photonView.viewID.ToString()};
            player.photonView.RPC("InvokeMountMethod", PhotonTargets.All, param);
            // The delayed attack script is handed this mount and the 1 s killAfter delay.
            DelayAttackScript das = player.gameObject.AddComponent<DelayAttackScript>();
            das.AttackWithMount(this, killAfter);
            player.DestroyOnDeathList.Add(das);
            player.DisableActions(mountSlowAttackDuration, false, false, true);

            SoundController.instance.PlaySound(attackCharacterSound, gameObject);
        }
        else
        {
            base.AttackCharacter(player);
        }
    }

    public override void InvokeMountMethod(string[] param)
    {
        // param[2] is the burned racer's view ID; an ID missing from the player list does nothing.
        if (param.Length >= 3 && param[1] == "FireDragon")
        {
            int playerId = System.Convert.ToInt32(param[2]);
            if (RaceController.instance.playerList.ContainsKey(playerId))
            {
                CharacterDirector player = RaceController.instance.playerList[playerId];
                player.characterState.AddSpeedModifierLocal(ModifierType.Debuff, mountSlowAttackAmount, mountSlowAttackDecceleration, mountSlowAttackDuration);
                player.characterColor.ChangeColor(burnedColor, mountSlowAttackDuration, 1f, true);

                GameObject fireAttack = Instantiate(attachFirePSPrefab, player.transform.position, Quaternion.identity) as GameObject;
                fireAttack.transform.parent = player.transform;

                // The fire effect removes itself when the slow ends, or earlier through the death
                // list.
                fireAttack.AddComponent<AutoDestroyObject>().destroyTime = mountSlowAttackDuration;
                player.DestroyOnDeathList.Add(fireAttack);
            }
        }
    }
}
