// Stand-in for UnityEngine.GameObject (Unity engine, not rebuilt): components, activation, messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] bool active = true;
        [NonSerialized] Transform tr;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            tr.gameObject = this;
            components.Add(tr);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (Type t in types)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive here; in Unity, reading this property on a
                // destroyed GameObject throws MissingReferenceException.
                if (destroyed || !active)
                    return false;
                Transform p = tr.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        public void SetActive(bool value)
        {
            // SetActive on a destroyed object is silently ignored here, where Unity throws
            // MissingReferenceException.
            if (active == value || destroyed)
                return;
            active = value;
            Engine.HierarchyChanged(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(tr, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            foreach (Component c in t.gameObject.components)
                if (c is T && !c.destroyed)
                    list.Add((T)(object)c);
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), includeInactive, list);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            c.OnComponentAttached();
            Engine.ComponentAdded(c);
            return c;
        }

        // A RectTransform takes the place of the Transform, as in Unity.
        Transform ReplaceTransform(Type type)
        {
            if (tr.GetType() == type)
                return tr;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.localPos = tr.localPos;
            t.localRot = tr.localRot;
            t.localScl = tr.localScl;
            Transform p = tr.parentTr;
            tr.SetParentRaw(null);
            foreach (Transform child in tr.children.ToArray())
                child.SetParentRaw(t);
            t.SetParentRaw(p);
            components[components.IndexOf(tr)] = t;
            tr = t;
            return t;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && Messages.Send(mb, methodName, value))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            return Engine.Find(name);
        }
    }
}
