// Stand-in for the GameSparks SDK's request base (a game server's SDK that is not rebuilt): the request's fields,
// sent as one JSON object through a GSInstance (GS.Instance unless one is given).
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSRequest
    {
        protected readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly GSInstance instance;

        protected GSRequest(GSInstance instance, string type)
        {
            this.instance = instance ?? GS.Instance;
            data["@class"] = type;
        }

        protected void Send(Action<GSData> callback)
        {
            instance.Send(data, callback);
        }
    }
}
