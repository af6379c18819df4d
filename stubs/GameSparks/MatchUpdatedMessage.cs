// Stand-in for the GameSparks SDK type GameSparks.Api.Messages.MatchUpdatedMessage (a game server's SDK that is not rebuilt).
using System.Collections.Generic;

namespace GameSparks.Api.Messages
{
    public class MatchUpdatedMessage
    {
        public string MatchId { get; set; }
        public List<Participant> Participants { get; set; }
    }
}
