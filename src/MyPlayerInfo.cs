/*
 * Extends PlayerInfo with an id, a rating, three army slots and four chest slots. AddChest puts a
 * new chest into the first free slot, stamping it with server time and with its open duration from
 * openTimes.
 */
using System;
using UnityEngine;

// the online profile
[Serializable]
public class MyPlayerInfo : PlayerInfo
{
    public string playerId;
    public int selectedArmy;
    public ArmySerData[] armies = new ArmySerData[3];
    public int globalRating;
    public ChestInfo[] chests = { new ChestInfo(), new ChestInfo(), new ChestInfo(), new ChestInfo() };

    // seconds to open, by chest type
    public static long[] openTimes = { 3 * 3600, 8 * 3600, 12 * 3600 };

    public void AddChest(int chestType)
    {
        for (int i = 0; i < chests.Length; i++)
        {
            // A null slot or a negative chestType counts as free.
            if (chests[i] == null || chests[i].chestType < 0)
            {
                // chestType indexes openTimes, so only 0 to 2 are valid; type 1 opens 8 * 3600 =
                // 28800 seconds after setUpTime.
                chests[i] = new ChestInfo
                {
                    chestType = chestType,
                    setUpTime = SparksNet.inst.GetServerTimeOfflineEpoch(),
                    timeToOpen = openTimes[chestType]
                };
                Debug.Log("Chest " + chestType + " added to slot " + i);
                return;
            }
        }
        // With all four slots full, the chest is dropped and only logged.
        Debug.Log("No free slot for chest " + chestType);
    }
}
