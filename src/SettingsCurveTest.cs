/*
 * When test is ticked, looks up the settings for testKey and testProg once. It copies their health
 * into actHealth, and also copies rangeDamageMax when the result is archer settings, so both can
 * be read in the inspector.
 */
using UnityEngine;
public class SettingsCurveTest : MonoBehaviour
{
    public AllArmySettings allArmy;
    public string testKey;
    public int testProg;
    public bool test;
    public UnitSettings set;
    public float actHealth;
    public float actRangeDamageMax;

    private void Update()
    {

        if (test)
        {
            test = false;

            set = allArmy.GetUnit(testKey, testProg) as UnitSettings;
            if (set != null)
                actHealth = set.health;
            if (set is ArcherUnitSettings)
                actRangeDamageMax = ((ArcherUnitSettings)set).rangeDamageMax;
        }
    }


}
