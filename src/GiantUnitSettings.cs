/*
 * Settings asset for the giant unit: splash size and damage share, boosted damage per second,
 * percent display values, and application under the giant settings type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GiantUnitSet", menuName = "Settings/Units/Humans/GiantUnitSet")]
public class GiantUnitSettings : UnitSettings
{
    [Space(5)][Header("Giant parameters")]
    public int maxSplashedUnits;
    public float splashDamagePercent;

    protected override void CalcValues()
    {
        base.CalcValues();

        // For example, a base value of 20 becomes 30.
        damagePerSec *= (1 + 0.5f) ; // ~150%
    }

    public override string GetDispParamStr(int num)
    {
        switch (num)
        {
            // Shown as a whole percent, e.g. 0.25 displays as "25".
            case 7: return (splashDamagePercent * 100).ToString("F0");
        }

        return base.GetDispParamStr(num);
    }

    public override float GetDispParam(int num)
    {
        switch (num)
        {
            case 6: return splashDamagePercent * 100;
        }

        return base.GetDispParam(num);
    }


    /// <summary>
    /// The `t` argument is ignored, and the giant settings type is always applied.
    /// </summary>
    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply(SettingsType.giant, net);
    }
}
