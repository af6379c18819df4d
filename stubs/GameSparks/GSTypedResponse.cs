// Stand-in for the GameSparks SDK's response base (a game server's SDK that is not rebuilt).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class GSTypedResponse
    {
        public GSTypedResponse(GSData data)
        {
            BaseData = data;
        }

        public GSData BaseData { get; private set; }

        public GSData Errors
        {
            get { return BaseData.GetGSData("error"); }
        }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        public GSData ScriptData
        {
            get { return BaseData.GetGSData("scriptData"); }
        }
    }
}
