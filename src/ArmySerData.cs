using System;
using MessagePack;
//battle data
[Serializable]
[MessagePackObject(false)]
public class ArmySerData
{
    [Key("tower")]
    public UnitSerData tower; //unitdata
    [Key("army")]
    public UnitSerData[] units = new UnitSerData[5]; //unitdata 
    public ArmySerData()
    {
    }
    //  return -1 if not contain this unit key
    public int GetUnitNum(string key)
    {
        // Null slots are skipped, and the first slot whose key matches wins.
        for (int i = 0; i < units.Length; i++)
            if (units[i] != null)
                if (units[i].key == key) return i;
        return -1;
    }
}
