// Stand-in for the GameSparks SDK response AuthenticationResponse (a game server's SDK that is not rebuilt).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data)
        {
        }

        public string UserId
        {
            get { return BaseData.GetString("userId"); }
        }
    }
}
