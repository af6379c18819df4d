/*
 * Configures a healer unit from min and max heal per attack and healAtackRate. CalcValues stores
 * healPerSec, and display slots 7 and 8 show the average heal and the heal rate, with every other
 * slot going to the base. For example, min 4 and max 6 with a rate of 2 give an average of 5 and a
 * healPerSec of 2.5. A healAtackRate of zero makes these float divisions return infinity or NaN.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ShamanUnitSet", menuName = "Settings/Units/Orks/ShamanUnitSet")]
public class ShamanUnitSettings : UnitSettings
{
    [Space(5)]
    [Header("Shaman parameters")]
    public float healDamageMin;
    public float healDamageMax;
    public float healAtackRate;

    /// <summary>
    /// Calculate values healPerSec
    /// </summary>
    protected override void CalcValues()
    {
        base.CalcValues();
        healPerSec = (healDamageMin + healDamageMax) * 0.5f / healAtackRate;
        // This is set after base.CalcValues, so this value wins over anything the base assigns to
        // range.
        range = true;
    }

    public override string GetDispParamStr(int num)
    {
        switch (num)
        {
            case 7:
                return ((healDamageMin + healDamageMax) * 0.5f).ToString("F1");
            case 8:
                return ((healDamageMin + healDamageMax) * 0.5f / healAtackRate).ToString("F1");
            default:
                return base.GetDispParamStr(num);
        }
    }

    public override float GetDispParam(int num)
    {
        switch (num)
        {
            case 7:
                return (healDamageMin + healDamageMax) * 0.5f;
            case 8:
                return (healDamageMin + healDamageMax) * 0.5f / healAtackRate;
            default:
                return base.GetDispParam(num);
        }
    }

    public override void Apply(int t = -1, bool net = false)
    {
        // The key is always 2, whatever t the caller passes.
        base.Apply(2, net);
    }
}
