/*
 * Settings for the ork giant, which always apply with the OrkGiant type. They double the base
 * per-second damage and return the same doubled figure for display index 4.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OrkGiantUnitSet", menuName = "Settings/Units/Orks/OrkGiantUnitSet")]
public class OrkGiantUnitSettings : UnitSettings {
    protected override void CalcValues() {
        base.CalcValues();
        // Damage 10–20 at rate 1.5 gives 15 / 1.5 × 2 = 20.
        damagePerSec *= 2;
    }

    public override string GetDispParamStr(int num) {
        switch (num) {
            case 4:
                return ((atackDamageMin + atackDamageMax) * 0.5f / atackRate * 2f).ToString("F1");
        }
        return base.GetDispParamStr(num);
    }

    public override float GetDispParam(int num) {
        switch (num) {
            case 4:
                return (atackDamageMin + atackDamageMax) * 0.5f / atackRate * 2f;
        }
        return base.GetDispParam(num);
    }

    public override void Apply(int t = -1, bool net = false) {
        base.Apply((int)UnitType.OrkGiant, net);
    }
}
