// Stand-in for UnityEngine.LayerMask (Unity engine, not rebuilt); the layer names are a project setting.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Project setting, 32 entries; unnamed layers are null or "".
        public static string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int mask;

        public int value
        {
            get => mask;
            set => mask = value;
        }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            for (int i = 0; i < layerNames.Length; i++)
                if (layerNames[i] == name) return i;
            return -1;
        }

        public static int GetMask(params string[] names)
        {
            int m = 0;
            for (int i = 0; i < names.Length; i++)
            {
                int l = NameToLayer(names[i]);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }
    }
}
