// Stand-in for UnityEngine.AudioSource (Unity engine, not rebuilt): keeps what is played and for how long;
// no sound device is driven.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        // Audio runs on real time: a clip lasts length / pitch seconds, a looping one until Stop.
        public bool isPlaying
        {
            get
            {
                return playing && clip != null && isActiveAndEnabled
                    && (loop || Time.unscaledTime - startTime < clip.length / Math.Abs(pitch));
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
