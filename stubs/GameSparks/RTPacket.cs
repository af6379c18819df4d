// Stand-in for the GameSparks real-time SDK's GameSparks.RT.RTPacket (a game server's SDK that is not rebuilt): a
// packet from another peer of the session.
namespace GameSparks.RT
{
    public class RTPacket
    {
        public RTPacket(int opCode, int sender, byte[] payload)
        {
            OpCode = opCode;
            Sender = sender;
            Payload = payload;
        }

        public int OpCode { get; private set; }
        public int Sender { get; private set; }
        public byte[] Payload { get; private set; }
    }
}
