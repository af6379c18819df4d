/*
 * Serializable chest slot record: its type, the server time it was placed, and the seconds until
 * it opens.
 */
using System;

[Serializable]
public class ChestInfo
{
    // negative: no chest
    public int chestType = -1;
    public long setUpTime;
    public long timeToOpen;
}
