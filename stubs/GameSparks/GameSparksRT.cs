// Stand-in for the GameSparks real-time SDK's GameSparks.RT.GameSparksRT (a game server's SDK that is not rebuilt):
// how a packet is delivered. RELIABLE goes over the session's TCP connection, UNRELIABLE as a UDP datagram.
namespace GameSparks.RT
{
    public static class GameSparksRT
    {
        public enum DeliveryIntent
        {
            RELIABLE,
            UNRELIABLE
        }
    }
}
