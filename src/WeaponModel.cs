/*
 * Picks a random weapon type for a racer from a per-position weight table, maps weapon ids to
 * types, and logs the manager stats of every weapon found in Resources as JSON. The table is only
 * filled in Start, so random picks need Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponModel : MonoBehaviour {

    public static WeaponModel instance;
    public WeaponID qWeapon;

    /// <summary>
    /// Each row holds five weights, one per WeaponType value 0–4, and each sums to 1; row n applies
    /// to race position n + 1.
    /// </summary>
    double[] weightsFirst = {0.37, 0.20, 0.20, 0.23, 0.00};
    double[] weightsSecond = {0.25, 0.25, 0.25, 0.25, 0.00};
    double[] weightsThird = {0.10, 0.30, 0.50, 0.05, 0.05};
    double[] weightsFourth = {0.00, 0.30, 0.50, 0.00, 0.20};

    double[][] weights = new double[4][];

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        weights[0] = weightsFirst;
        weights[1] = weightsSecond;
        weights[2] = weightsThird;
        weights[3] = weightsFourth;
    }

    public WeaponType GetRandomWeaponType(int positionInRace)
    {
        return GetRandomWeaponTypeFromWeights(positionInRace);
    }

    WeaponType GetRandomWeaponTypeFromWeights(int positionInRace)
    {
        double p = UnityEngine.Random.value;
        double weightAccum = 0;

        // Clamps the position to 1..4, so position 0 uses the first row and position 7 uses the
        // last.
        if (positionInRace - 1 >= weights.Length)
            positionInRace = weights.Length;
        if (positionInRace < 1)
            positionInRace = 1;

        double[] currentWeights = weights[positionInRace - 1];
        
        // Walks the cumulative sum until it passes p. For position 1 with p = 0.5, the sum goes
        // 0.37 then 0.57, so type index 1 is returned.
        for(int i = 0; i < currentWeights.Length; i++)
        {
            weightAccum += currentWeights[i];
            if (p <= weightAccum)
                return (WeaponType)i;
        }

        // Reached only if rounding leaves p just above the row total.
        return WeaponType.Trap;
    }

    public static WeaponType GetWeaponTypeFromWeaponID(WeaponID weaponID)
    {
        //Projectiles
        if(weaponID == WeaponID.BombBomb || weaponID == WeaponID.SlowGun)
        {
            return WeaponType.WeakProjectile;
        }
        if(weaponID == WeaponID.Boomerang || weaponID == WeaponID.HomingMissile || weaponID == WeaponID.GiantFireball)
        {
            return WeaponType.StrongProjectile;
        }
        //Melee
        if(weaponID == WeaponID.Chainsaw || weaponID == WeaponID.FlameThrower)
        {
            return WeaponType.MeleeBoost;
        }
        //Traps
        if(weaponID == WeaponID.FakeItemBox || weaponID == WeaponID.SmokeScreen || weaponID == WeaponID.PoisonNova)
        {
            return WeaponType.Trap;
        }
        //Special
        if(weaponID == WeaponID.TarZeppelin)
        {
            return WeaponType.Special;
        }

        // Any id not listed above falls back to WeakProjectile.
        return WeaponType.WeakProjectile;
    }

    public void ExportAllWeaponInfo() {
        System.Collections.Generic.Dictionary<int, System.Object> myJson = new System.Collections.Generic.Dictionary<int, System.Object>();
        
        // Casts each index to WeaponID and starts at 1, skipping index 0, so it covers every id
        // only if the enum values run consecutively from 0.
        for(int i = 1; i < System.Enum.GetValues(typeof(WeaponID)).Length; ++i) {
            GameObject tempGO = UnityEngine.Resources.Load(((WeaponID)i).ToString() + "Manager") as GameObject;
            
            if(tempGO != null) {
                myJson[i] = MiniJSON2.Json.Serialize(tempGO.GetComponent<WeaponManager>().GetWeaponManagerInfo());
            }
        }

        Debug.Log(MiniJSON2.Json.Serialize(myJson));
    }
}
