// unit codes start at 20: UnitController takes 1-6 and -1
public enum EvtType
{
    RangeAtack = 20,
    Reloaded = 21
}
