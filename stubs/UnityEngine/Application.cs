// Stand-in for UnityEngine.Application (Unity engine, not rebuilt): the log callback that lets a run or a test
// see what the game logs.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying
        {
            get { return true; }
        }

        internal static void Notify(string text, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null)
                cb(text, string.Empty, type);
        }
    }
}
