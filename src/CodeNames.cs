namespace NetPackClasses
{
    // unit codes start at 20: UnitController takes 1-6 and -1
    public enum CodeNames
    {
        RangeAtack = 20,
        DragonReloaded = 21
    }
}
