// Stand-in for UnityEngine.SystemInfo (Unity engine, not rebuilt): a device id that is stable on a machine
// (from /etc/machine-id or the machine name); a setting may replace it, so two players can share one machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string deviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return deviceId;
            }
            // Settable here; in Unity this id is read-only.
            set { deviceId = value; }
        }
    }
}
