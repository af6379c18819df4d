// Stand-in for UnityEngine.AnimationClip and AnimationEvent (Unity engine, not rebuilt): placeholder clips with
// a length, a loop flag and events that call a method by name at a time.
using System;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationEvent[] events;

        public AnimationClip(string name, float length, bool loop, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            isLooping = loop;
            Array.Sort(events, (a, b) => a.time.CompareTo(b.time));
            this.events = events;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;

        public AnimationEvent(float time, string functionName)
        {
            this.time = time;
            this.functionName = functionName;
        }
    }
}
