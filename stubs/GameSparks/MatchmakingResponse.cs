// Stand-in for the GameSparks SDK response MatchmakingResponse (a game server's SDK that is not rebuilt).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class MatchmakingResponse : GSTypedResponse
    {
        public MatchmakingResponse(GSData data) : base(data)
        {
        }
    }
}
