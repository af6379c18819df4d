// Stand-in for the GameSparks SDK type GameSparks.Api.Messages.MatchFoundMessage (a game server's SDK that is not
// rebuilt): the server pairs players and sends each this message, handed to the static Listener on the main thread.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage
    {
        public static Action<MatchFoundMessage> Listener;

        public MatchFoundMessage()
        {
        }

        internal MatchFoundMessage(GSData data)
        {
            Port = data.GetInt("port");
            Host = data.GetString("host");
            AccessToken = data.GetString("accessToken");
            MatchId = data.GetString("matchId");
            MatchData = data.GetGSData("matchData");
            Participants = new List<Participant>();
            foreach (GSData p in data.GetGSDataList("participants"))
                Participants.Add(new Participant(p));
        }

        public int? Port { get; set; }
        public string Host { get; set; }
        public string AccessToken { get; set; }
        public string MatchId { get; set; }
        public GSData MatchData { get; set; }
        public List<Participant> Participants { get; set; }
    }
}
