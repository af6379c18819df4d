//the int value goes to UnitSettings.Apply(t): 1 - weak, 2 - archer, 3 - giant, 4 - soldier, 5 - ork
public enum UnitType
{
    Warrior = 1,
    Dragon = 6,
    HumanMagic = 7,
    OrkGiant = 5
}
