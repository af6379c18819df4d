/*
 * Asset holding a local player profile: name, level, picture, flag, colour numbers, and three army
 * slots with the selected index. secondaryColorNum defaults to 1, so it differs from the primary
 * colour's default of 0.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LocalPlayer", menuName = "Settings/LocalPlayer")]
public class LocalPlayerSO : ScriptableObject
{
    public string dispName;
    public int level;
    public int pictNum;
    public int flagTexture;
    public int primaryColorNum;
    public int secondaryColorNum = 1;
    public int selectedArmy;
    public ArmySerData[] armies = { new ArmySerData(), new ArmySerData(), new ArmySerData() };
}
