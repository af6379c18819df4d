// Stand-in for UnityEngine.Component (Unity engine, not rebuilt).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject
        {
            // No check that the component was destroyed: this stub keeps returning the stored
            // object, unlike Unity, which throws MissingReferenceException when a destroyed
            // component is used.
            get { return go; }
            internal set { go = value; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            go.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            go.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            go.SendMessage(methodName, value, options);
        }

        // The component has joined its GameObject (AddComponent or an Instantiate clone); fields are set, Awake not yet.
        internal virtual void OnComponentAttached()
        {
        }

        // The component or its GameObject is being destroyed.
        internal virtual void OnComponentDestroyed()
        {
        }
    }
}
