// Stand-in for the GameSparks SDK's static front GameSparks.Core.GS (a game server's SDK that is not rebuilt): the
// relay's address and port (settings, loopback by default) and the default connection.
using System;

namespace GameSparks.Core
{
    public static class GS
    {
        public static string Host = "127.0.0.1";
        public static int Port = 7350;

        public static readonly GSInstance Instance = new GSInstance();

        public static event Action<bool> GameSparksAvailable
        {
            add { Instance.GameSparksAvailable += value; }
            remove { Instance.GameSparksAvailable -= value; }
        }
    }
}
