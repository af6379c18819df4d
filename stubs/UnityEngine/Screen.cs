// Stand-in for UnityEngine.Screen (Unity engine, not rebuilt): the screen size in pixels, a setting.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Assignable fixed size here; in Unity these are read-only and report the real window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}
