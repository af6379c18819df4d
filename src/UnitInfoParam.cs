//display parameters of UnitSettings.GetDispParam / GetDispParamStr
public enum UnitInfoParam
{
    Health = 0,
    Armor = 1,
    Avoidence = 2,
    AvgDamage = 3,
    Dps = 4,
    MoveSpeed = 5,
    BuildTime = 6,
    RangeDamage = 7,
    RangeDps = 8
}
