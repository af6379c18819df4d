// Stand-in for the GameSparks SDK response LogEventResponse (a game server's SDK that is not rebuilt).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data)
        {
        }
    }
}
