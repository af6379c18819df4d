// Stand-in for UnityEngine.ScriptableObject (Unity engine, not rebuilt): an asset whose Awake and OnEnable run
// when it is created, or once the scene being built has its fields set.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Engine.AssetCreated(so);
            return so;
        }
    }
}
