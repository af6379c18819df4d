/*
 * Serializable public player profile: display name, picture and flag numbers, level, colour
 * numbers and army.
 */
using System;

[Serializable]
public class PlayerInfo
{
    public string dispName;
    public int pictNum;
    public int level;
    public int flagTexture;
    public int primaryColorNum;
    public int secondaryColorNum;
    public ArmySerData army;
}
