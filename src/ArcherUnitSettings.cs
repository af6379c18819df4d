/*
 * Archer unit settings asset adding ranged damage bounds and an attack interval, deriving average
 * damage and damage per second from them, and exposing those two values as display parameters 7
 * and 8 in both text and numeric form.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArcherUnitSet", menuName = "Settings/Units/Humans/ArcherUnitSet")]
public class ArcherUnitSettings : UnitSettings
{

    [Space(5)][Header("Archer parameters")]
    public float rangeDamageMin;
    public float rangeDamageMax;
    public float rangeAtackRate;

    protected override void CalcValues()
    {
        base.CalcValues();

        avgDamage = (rangeDamageMin + rangeDamageMax) * 0.5f;
        // Example: min 4, max 6, rate 2 give avgDamage 5 and damagePerSec 2.5; a rate of 0 yields
        // infinity.
        damagePerSec =  avgDamage / rangeAtackRate;
        rangeDps = (rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate;

        range = true;
    }
    public override string GetDispParamStr(int num)
    {


        switch (num)
        {
            case 7:
                return ((rangeDamageMin + rangeDamageMax) * 0.5f).ToString("F1");

            case 8:
                return ((rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate).ToString("F1");

        }
        return base.GetDispParamStr(num); ;
    }
    public override float GetDispParam(int num)
    {

        switch (num)
        {
            case 7:
                return (rangeDamageMin + rangeDamageMax) * 0.5f;

            case 8:
                return (rangeDamageMin + rangeDamageMax) * 0.5f / rangeAtackRate;



        }



        return base.GetDispParam(num);
    }

    public override void Apply(int t = -1, bool net = false)
    {
        // The t argument is ignored; archer settings always apply as SettingsType.archer.
        base.Apply( SettingsType.archer, net);//battle archer
    }
}
