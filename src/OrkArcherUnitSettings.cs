/*
 * Holds ranged-damage tuning for the archer unit and derives its summary stats. CalcValues
 * averages the damage range and divides it by the attack interval. For min 4, max 6 and rate 2,
 * avgDamage is 5 and both damagePerSec and rangeDps are 2.5. A rate of 0 gives infinity. Display
 * slots 7 and 8 return the same average and per-second figures, as one-decimal text ("5.0", "2.5")
 * or as floats. Every other slot defers to the base class. Apply always passes 2 as the type
 * argument, whatever value the caller gives.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OrkArcherUnitSet", menuName = "Settings/Units/Orks/OrkArcherUnitSet")]
public class OrkArcherUnitSettings : UnitSettings
{
	[Space(5f), Header("Archer parameters")]
	public float rangeDamageMin;
    public float rangeDamageMax;
    public float rangeAtackRate;
    protected override void CalcValues()
    {
        base.CalcValues();
        avgDamage = (rangeDamageMin + rangeDamageMax) * 0.5f;
        damagePerSec = avgDamage / rangeAtackRate;
        rangeDps = (rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate;
        range = true;
    }

    public override string GetDispParamStr(int num)
    {
        string result = "";
        switch (num)
        {
            case 7:
                result = ((rangeDamageMin + rangeDamageMax) * 0.5f).ToString("F1");                
                return result;
            case 8:
                result = ((rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate).ToString("F1");                
                return result;
            default:
                return base.GetDispParamStr(num);
        }
    }

    public override float GetDispParam(int num)
    {
        float result = 0f;
        switch (num)
        {
            case 7:
                result = (rangeDamageMin + rangeDamageMax) * 0.5f;
                return result;
            case 8:
                result = (rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate;
                return result;
            default:
                return base.GetDispParam(num);
        }
    }

    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply(2, net);
    }
}
