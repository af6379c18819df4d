// Stand-in for UnityEngine.Animator (Unity engine, not rebuilt): parameters, a plain rule that picks the clip,
// and animation events that call methods by name on the Animator's GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();

        RuntimeAnimatorController controller;
        [NonSerialized] public float speed = 1f;
        [NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        [NonSerialized] bool oneShot;
        [NonSerialized] int generation;
        [NonSerialized] bool wasActive;

        // FNV-1a of the name: the same int for the same name in every run.
        public static int StringToHash(string name)
        {
            int h;
            if (hashes.TryGetValue(name, out h))
                return h;
            uint u = 2166136261;
            foreach (char ch in name)
                u = (u ^ ch) * 16777619;
            h = (int)u;
            hashes[name] = h;
            return h;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (controller == value)
                    return;
                controller = value;
                Rebind();
            }
        }

        // What a run may print: the clip playing now.
        public string currentClipName => clip != null ? clip.name : null;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value)
        {
            // a Trigger parameter set as a bool is set or reset as the trigger, as in Unity
            if (controller != null && controller.IsTrigger(id))
            {
                if (value)
                    triggers.Add(id);
                else
                    triggers.Remove(id);
            }
            else
            {
                bools[id] = value;
            }
        }

        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => triggers.Contains(id) || (bools.TryGetValue(id, out bool v) && v);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        /// <summary>
        /// Floats are kept but never pick a clip in this stub, unlike Unity, where they can drive
        /// transitions and blend trees.
        /// </summary>
        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);

        // Starts the named clip at normalizedTime; it plays to its end unless a clip listed before it is wanted.
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            AnimationClip c = controller != null ? controller.Find(stateName) : null;
            if (c == null)
            {
                Debug.LogWarning("Animator.Play: state " + stateName + " could not be found on " + name);
                return;
            }
            Begin(c, normalizedTime * c.length, true);
        }

        // Resets every parameter and goes back to the default clip.
        public void Rebind()
        {
            bools.Clear();
            floats.Clear();
            triggers.Clear();
            Begin(controller != null ? controller.Find(controller.defaultClip) : null, 0f, false);
        }

        internal override void OnComponentAttached()
        {
            all.Add(this);
            Engine.AnimationStep -= StepAll;
            Engine.AnimationStep += StepAll;
            Rebind();
        }

        internal override void OnComponentDestroyed()
        {
            all.Remove(this);
        }

        static void StepAll()
        {
            foreach (Animator a in all.ToArray())
            {
                if (a.isActiveAndEnabled)
                {
                    a.wasActive = true;
                    a.Step(Time.deltaTime * a.speed);
                }
                else if (a.wasActive)
                {
                    // As in Unity, a disabled Animator loses its state.
                    a.wasActive = false;
                    a.Rebind();
                }
            }
        }

        void Begin(AnimationClip c, float time, bool shot)
        {
            clip = c;
            clipTime = time;
            oneShot = shot;
            generation++;
        }

        // The rule, by the order of the clips: the first clip whose trigger is set or whose bool is true is wanted; a
        // clip started by Play or a trigger plays to its end unless a clip listed before it is wanted (a trigger then
        // waits); a wanted trigger starts its clip again and is used up; with nothing wanted the default clip plays.
        void Step(float dt)
        {
            if (controller == null)
                return;
            AnimationClip[] clips = controller.animationClips;
            int wanted = -1;
            for (int i = 0; i < clips.Length && wanted < 0; i++)
                if (GetBool(clips[i].name))
                    wanted = i;
            bool running = clip != null && oneShot && (clip.isLooping || clipTime < clip.length);
            if (running && wanted > Array.IndexOf(clips, clip))
                wanted = -1;
            if (wanted >= 0 && triggers.Remove(StringToHash(clips[wanted].name)))
                Begin(clips[wanted], 0f, true);
            else if (wanted >= 0 && clips[wanted] != clip)
                Begin(clips[wanted], 0f, false);
            else if (wanted < 0 && !running && clip != controller.Find(controller.defaultClip))
                Begin(controller.Find(controller.defaultClip), 0f, false);
            if (clip != null)
                Advance(dt);
        }

        // Moves the clip on by dt and sends the events whose time it passes, each loop again for a looping clip.
        void Advance(float dt)
        {
            AnimationClip c = clip;
            int gen = generation;
            float from = clipTime, to = from + dt, len = c.length;
            int loops = 0;
            if (c.isLooping && len > 0f)
            {
                while (to >= len)
                {
                    to -= len;
                    loops++;
                }
            }
            else if (to > len)
            {
                to = len;
            }
            clipTime = to;
            for (int pass = 0; pass <= loops; pass++)
            {
                float a = pass == 0 ? from : 0f;
                float b = pass == loops ? to : len;
                bool endReached = !c.isLooping && b >= len && a < len;
                foreach (AnimationEvent ev in c.events)
                {
                    if (ev.time < a || ev.time > b || (ev.time == b && !endReached))
                        continue;
                    // Events call their method with no argument and stay silent without a
                    // receiver; Unity passes the event's parameter and logs an error when no
                    // receiver is found.
                    gameObject.SendMessage(ev.functionName, SendMessageOptions.DontRequireReceiver);
                    if (generation != gen || !isActiveAndEnabled)
                        return;
                }
            }
        }
    }
}
