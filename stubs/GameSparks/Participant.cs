// Stand-in for the GameSparks SDK's match participant (a game server's SDK that is not rebuilt): BaseData is the
// participant's whole record (id, displayName, peerId, online, participantData).
namespace GameSparks.Api.Messages
{
    public class Participant
    {
        public Participant()
        {
        }

        internal Participant(GameSparks.Core.GSData data)
        {
            Id = data.GetString("id");
            DisplayName = data.GetString("displayName");
            PeerId = data.GetInt("peerId");
            Online = data.GetBoolean("online");
            BaseData = data;
        }

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public int? PeerId { get; set; }
        public bool? Online { get; set; }
        public GameSparks.Core.GSData BaseData { get; set; }
    }
}
