// Stand-in for the GameSparks SDK's Unity component GameSparksUnity (a game server's SDK that is not rebuilt): it
// connects to the relay when it starts (again every few seconds while the relay cannot be reached) and delivers
// what arrived on the main thread each frame.
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    public class GameSparksUnity : MonoBehaviour
    {
        public float reconnectPeriod = 2f;
        float nextConnect;

        void Update()
        {
            if (!GS.Instance.Connected && Time.realtimeSinceStartup >= nextConnect)
            {
                nextConnect = Time.realtimeSinceStartup + reconnectPeriod;
                GS.Instance.Connect();
            }
            GS.Instance.Deliver();
        }
    }
}
