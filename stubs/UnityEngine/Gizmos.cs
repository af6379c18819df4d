// Stand-in for UnityEngine.Gizmos (Unity engine, not rebuilt): keeps what is drawn so a run can print it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();
        public static readonly List<(Vector3 center, float radius, Color color)> spheres = new List<(Vector3, float, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            lines.Add((from, to, color));
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            spheres.Add((center, radius, color));
        }
    }
}
