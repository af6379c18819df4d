// Part of the Unity engine stand-in: finds message methods (Awake, Update, OnTriggerEnter2D, ...) by name,
// private ones included, the most derived one only, and calls them as Unity does, logging what they throw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                cache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(name, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            byName[name] = found;
            return found;
        }

        internal static Action Bind(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
                return null;
            return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
        }

        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return false;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                return false;
            try
            {
                // The return value is dropped, so an IEnumerator Start never runs its body, unlike
                // Unity, which runs an IEnumerator Start as a coroutine.
                m.Invoke(target, ps.Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
