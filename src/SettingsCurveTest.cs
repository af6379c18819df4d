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
            actHealth = set.health;
            actRangeDamageMax = ((ArcherUnitSettings)set).rangeDamageMax;
        }
    }


}
