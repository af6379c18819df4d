using UnityEngine;


[CreateAssetMenu(fileName = "OrkSoldierUnitSet", menuName = "Settings/Units/Orks/OrkSoldierUnitSet")]
public class OrkSoldierUnitSettings : UnitSettings
{
    /// <summary>
    /// Apply values from settings to controller, replace old settings
    /// </summary>
    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply((int)UnitsNetKeys.OrksSoldier, net);
    }
}
