// Stand-in for the GameSparks SDK request MatchmakingRequest (a game server's SDK that is not rebuilt): asks for a
// match; the match itself arrives later as a MatchFoundMessage.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class MatchmakingRequest : GSRequest
    {
        public MatchmakingRequest(GSInstance instance = null) : base(instance, ".MatchmakingRequest")
        {
        }

        public MatchmakingRequest SetMatchShortCode(string matchShortCode)
        {
            data["matchShortCode"] = matchShortCode;
            return this;
        }

        public MatchmakingRequest SetSkill(long skill)
        {
            data["skill"] = skill;
            return this;
        }

        public MatchmakingRequest SetMatchData(GSData matchData)
        {
            data["matchData"] = matchData.BaseData;
            return this;
        }

        public void Send(Action<MatchmakingResponse> callback)
        {
            Send(d => { if (callback != null) callback(new MatchmakingResponse(d)); });
        }
    }
}
