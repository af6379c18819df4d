// Stand-in for UnityEngine.Input (Unity engine, not rebuilt): axis values that the driver sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static float GetAxis(string axisName)
        {
            float v;
            axes.TryGetValue(axisName, out v);
            return v;
        }
    }
}
