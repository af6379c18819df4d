// Stand-in for UnityEngine.ParticleSystem (Unity engine, not rebuilt): no particles, only the playing state:
// playing from Play for main.duration seconds of scaled time, or until Stop when main.loop.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        float duration = 5f;
        bool loop = true;
        [NonSerialized] bool playing;
        [NonSerialized] float playStart;

        public bool isPlaying
        {
            get { return playing && (loop || Time.time < playStart + duration); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            playing = true;
            playStart = Time.time;
            if (withChildren)
                ForChildren(transform, true);
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            // stopBehavior is ignored; with no particles held, both behaviors end the same way
            // here, while Unity's StopEmitting lets live particles finish.
            playing = false;
            if (withChildren)
                ForChildren(transform, false);
        }

        static void ForChildren(Transform parent, bool play)
        {
            foreach (Transform child in parent)
            {
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    if (play)
                        ps.Play(false);
                    else
                        ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                }
                ForChildren(child, play);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                // Only a single color is kept; Unity's gradient and two-color modes are lost
                // through this setter.
                set { system.startColor = value.color; }
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop
            {
                get { return system.loop; }
                set { system.loop = value; }
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
