/*
 * Serializable description of a network match: its code, game and scene names, team size and
 * player limit.
 */
using System;

[Serializable]
public struct NetworkGameInfo
{
    public string matchCode;
    public string gameName;
    public string sceneName;
    public int teamSize;
    public int maxPlayers;
}
