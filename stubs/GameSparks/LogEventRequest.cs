// Stand-in for the GameSparks SDK request LogEventRequest (a game server's SDK that is not rebuilt): an event key
// with attributes, answered by the server's script for that key with its script data.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSRequest
    {
        public LogEventRequest(GSInstance instance = null) : base(instance, ".LogEventRequest")
        {
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            data["eventKey"] = eventKey;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, string value)
        {
            data[name] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, long value)
        {
            data[name] = value;
            return this;
        }

        public void Send(Action<LogEventResponse> callback)
        {
            Send(d => { if (callback != null) callback(new LogEventResponse(d)); });
        }
    }
}
