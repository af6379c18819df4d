/*
 * Defines a unit settings asset for a healing unit that adds a minimum heal, a maximum heal and a
 * rate. CalcValues derives heal per second and marks the unit as ranged. Display parameters 7 and
 * 8 report the average heal and heal per second, and all other indices fall through to the base
 * class.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DruidUnitSet", menuName = "Settings/Units/Humans/DruidUnitSet")]
public class DruidUnitSettings : UnitSettings
{
    [Space(5)][Header("Druid parameters")]
    public float healDamageMin;
    public float healDamageMax;
    public float healAtackRate;


    protected override void CalcValues()
    {
        base.CalcValues();

        // Heal per second is the average heal divided by the rate, so min 4, max 6 and rate 2 give
        // 5 / 2 = 2.5; a zero rate yields infinity.
        healPerSec = (healDamageMin + healDamageMax) * .5f / healAtackRate;
        
        range = true;
    }

    public override string GetDispParamStr(int num)
    {
        switch (num)
        {
            case 7: return ((healDamageMin + healDamageMax) * .5f).ToString("F1");
            case 8: return ((healDamageMin + healDamageMax) * .5f / healAtackRate).ToString("F1");
        }

        return base.GetDispParamStr(num);
    }

    public override float GetDispParam(int num)
    {
        switch (num)
        {
            case 7: return (healDamageMin + healDamageMax) * .5f;
            case 8: return (healDamageMin + healDamageMax) * .5f / healAtackRate;
        }

        return base.GetDispParam(num);
    }


    public override void Apply(int t = -1, bool net = false)
    {
        // The caller's t is ignored and 2 is always passed to the base Apply.
        base.Apply(2, net);
    }
}
