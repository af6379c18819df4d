namespace mileVex
{
    // the codes LancerUnitCtrl sends: 20, 21, 22
    public enum UnitEvents
    {
        rangeAtack = 20,
        reloaded = 21,
        lanceAtack = 22
    }
}
