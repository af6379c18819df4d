/*
 * Settings asset for the air wizard. Its damage figures come from a min/max magic damage range and
 * magicAtackRate. CalcValues, GetDispParam and GetDispParamStr all apply the same average and
 * per-rate formulas. Display slots 7 and 8 return those two values, and every other slot falls
 * through to the base class. Apply ignores t and fixes the unit type to HumanMagic.
 */
using MessagePack;
using UnityEngine;

[CreateAssetMenu(fileName = "WizardAirUnitSet", menuName = "Settings/Units/Humans/WizardAirUnitSet")]
public class WizardAirUnitSettings : UnitSettings
{
    [Space(5), Header("WizardAir parameters")]
    public float magicDamageMin;
    public float magicDamageMax;
    public float magicAtackRate;
    public float[] atackRanges;
    public float[] dmgPercent;

    protected override void CalcValues()
    {
        base.CalcValues();
        // For example, min 10 and max 20 give avgDamage 15, and a magicAtackRate of 1.5 makes
        // damagePerSec 10.
        avgDamage = (magicDamageMin + magicDamageMax) * 0.5f;
        damagePerSec = avgDamage / magicAtackRate;

        rangeDps = (magicDamageMin + magicDamageMax) * 0.5f / magicAtackRate;
        // Overrides whatever the base computed, marking this unit as ranged.
        range = true;
    }

    public override string GetDispParamStr(int num)
    {
        switch (num)
        {
            // "F1" gives one decimal place, so an average of 15 shows as "15.0".
            case 7: return ((magicDamageMin + magicDamageMax) * 0.5f).ToString("F1");
            case 8: return ((magicDamageMin + magicDamageMax) * 0.5f / magicAtackRate).ToString("F1");
            default: return base.GetDispParamStr(num);
        }
    }

    public override float GetDispParam(int num)
    {
        switch (num)
        {
            case 7: return (magicDamageMin + magicDamageMax) * 0.5f;
            case 8: return (magicDamageMin + magicDamageMax) * 0.5f / magicAtackRate;
            default: return base.GetDispParam(num);
        }
    }

    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply((int)UnitType.HumanMagic, net);
    }
}
