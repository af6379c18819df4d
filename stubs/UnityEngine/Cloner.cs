// Part of the Unity engine stand-in: Instantiate's copy. A new instance of each component (field initialisers
// run), then the serialized fields copied as Unity does: arrays, lists and [Serializable] classes deeply,
// references into the cloned hierarchy pointed at the clones, other fields left at their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                    Engine.AssetCreated((ScriptableObject)copy);
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>(), created = new List<Component>();
            GameObject clone = CloneObject(source, map, sources, created);
            clone.name = source.name + "(Clone)";
            for (int i = 0; i < created.Count; i++)
                CopyFields(sources[i], created[i], map);
            foreach (Component c in created)
            {
                c.OnComponentAttached();
                if (c is MonoBehaviour)
                    Engine.Track((MonoBehaviour)c);
            }

            Transform t = clone.transform;
            if (parent != null)
            {
                if (worldSpace && position == null)
                {
                    Vector3 p = t.localPos;
                    Quaternion r = t.localRot;
                    t.SetParentRaw(parent);
                    t.position = p;
                    t.rotation = r;
                }
                else
                {
                    t.SetParentRaw(parent);
                }
            }
            if (position != null)
                t.position = position.Value;
            if (rotation != null)
                t.rotation = rotation.Value;
            Engine.HierarchyChanged(clone);
            return comp != null ? map[comp] : clone;
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<Component> sources, List<Component> created)
        {
            GameObject go = new GameObject(source.name);
            if (source.transform.GetType() != typeof(Transform))
            {
                go.AddComponent(source.transform.GetType());
                CopyFields(source.transform, go.transform, map);
            }
            go.SetActiveRaw(source.activeSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            Transform st = source.transform, t = go.transform;
            t.localPos = st.localPos;
            t.localRot = st.localRot;
            t.localScl = st.localScl;
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                Behaviour b = c as Behaviour;
                if (b != null)
                    ((Behaviour)copy).isEnabled = b.isEnabled;
                go.components.Add(copy);
                map[c] = copy;
                sources.Add(c);
                created.Add(copy);
            }
            foreach (Transform child in st.children)
                CloneObject(child.gameObject, map, sources, created).transform.SetParentRaw(t);
            return go;
        }

        static bool IsStubType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (fieldCache.TryGetValue(type, out list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform) && t != typeof(object)
                && t != typeof(ValueType); t = t.BaseType)
            {
                bool stub = IsStubType(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    if (!IsSerializable(f.FieldType, 0))
                        continue;
                    list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (depth > 0 && (t.IsArray || IsList(t)))
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (IsList(t))
                return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && IsStubType(t));
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), map, 0));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, while Unity's serializer turns a null field of
            // a [Serializable] class type into a new instance.
            if (value == null)
                return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
                return value;
            if (depth > 10)
                return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    list.Add(Copy(item, map, depth + 1));
                return list;
            }
            object result = t.IsValueType ? value : t.GetConstructor(Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t);
            foreach (FieldInfo f in Fields(t))
                f.SetValue(result, Copy(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
