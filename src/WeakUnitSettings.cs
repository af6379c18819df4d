/*
 * Settings asset for a weak human unit; Apply ignores t and always passes UnitType.Warrior.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WeakUnitSet", menuName = "Settings/Units/Humans/WeakUnitSet")]
public class WeakUnitSettings : UnitSettings
{
    public override void Apply(int t = -1, bool net = false)
    {
        base.Apply((int)UnitType.Warrior, net);
    }
}
