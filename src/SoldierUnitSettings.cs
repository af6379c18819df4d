/*
 * Settings asset for the soldier unit, applied under the soldier settings type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SoldierUnitSet", menuName = "Settings/Units/Humans/SoldierUnitSet")]
public class SoldierUnitSettings : UnitSettings
{
    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply(SettingsType.soldier, net);
    }
}
