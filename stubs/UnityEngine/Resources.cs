// Stand-in for UnityEngine.Resources (Unity engine, not rebuilt): text assets read from <root>/<path>.xml or .txt.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            // Only text assets load in this stub; any other type gives null, unlike Unity.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
                return null;
            foreach (string ext in new[] { ".xml", ".txt" })
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = Path.GetFileName(path);
                    return (T)(Object)asset;
                }
            }
            return null;
        }
    }
}
