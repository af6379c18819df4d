// Stand-in for UnityEngine.Material (Unity engine, not rebuilt): keeps the shader values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material()
        {
        }

        /// <summary>
        /// Copies only the name and floats; Unity copies the shader and all properties.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<int, float> kv in source.floats)
                floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[Shader.PropertyToID(propertyName)] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }
    }
}
