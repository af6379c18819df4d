using System;

// A player of a real-time session
[Serializable]
public class RTPlayerInfo : PlayerInfo
{
    public string playerId;
    public int peerId = -1;
    public bool isOnline;
    public int globalRating;
    // false: the team uses the secondary colour (both players chose the same primary one)
    public bool prime = true;
}
