// Stand-in for the GameSparks SDK request DeviceAuthenticationRequest (a game server's SDK that is not rebuilt):
// signs a device in; the server answers with its player id and display name.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest : GSRequest
    {
        public DeviceAuthenticationRequest(GSInstance instance = null) : base(instance, ".DeviceAuthenticationRequest")
        {
        }

        public DeviceAuthenticationRequest SetDeviceId(string deviceId)
        {
            data["deviceId"] = deviceId;
            return this;
        }

        public DeviceAuthenticationRequest SetDisplayName(string displayName)
        {
            data["displayName"] = displayName;
            return this;
        }

        public void Send(Action<AuthenticationResponse> callback)
        {
            Send(d => { if (callback != null) callback(new AuthenticationResponse(d)); });
        }
    }
}
