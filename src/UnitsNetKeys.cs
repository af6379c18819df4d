//settings sync keys for UnitSettings.Apply(t): the ork channel sends any UnitSettings by its index
public enum UnitsNetKeys
{
    OrksSoldier = 5,
    OrksWeak = 5
}
