using UnityEngine;


[CreateAssetMenu(fileName = "OrkWeakUnitSet", menuName = "Settings/Units/Orks/OrkWeakUnitSet")]
public class OrkWeakUnitSettings : UnitSettings
{
    /// <summary>
    /// Apply values from settings to controller, replace old settings
    /// </summary>
    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply((int)UnitsNetKeys.OrksWeak, net);
    }
}
