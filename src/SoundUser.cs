using System.Collections.Generic;
using UnityEngine;

// Plays the clips of a preset from its own AudioSource on the set transform (or on SoundCloud's object)
public class SoundUser
{
    public AudioClip lastClip;

    SoundPreset preset;
    Transform trans;
    AudioSource source;
    /// <summary>
    /// Keeps one AudioSource per host, so returning to a host reuses its source. A destroyed source
    /// compares as null and is replaced.
    /// </summary>
    Dictionary<Transform, AudioSource> sources = new Dictionary<Transform, AudioSource>();

    public void SetPreset(SoundPreset _preset)
    {
        preset = _preset;
    }

    public void SetTrans(Transform _trans)
    {
        // A new transform drops the cached source, so the next Play looks up that host's source.
        if (_trans != trans)
        {
            trans = _trans;
            source = null;
        }
    }

    public void PlayRandom(float value = 0f, Transform from = null, float randomPitchFactor = 1f)
    {
        if (preset == null || preset.clips.Length == 0)
            return;
        // The int Random.Range excludes its upper bound, so every index can be picked.
        Play(preset.clips[Random.Range(0, preset.clips.Length)], value, from, randomPitchFactor);
    }

    public void Play(int clipIndex, float value = 0f, Transform from = null, float randomPitchFactor = 1f)
    {
        if (preset == null)
            return;
        // An index outside the clip array throws.
        Play(preset.clips[clipIndex], value, from, randomPitchFactor);
    }

    // value (0..1) raises the pitch up to an octave, randomPitchFactor scales the preset's pitch spread
    public void Play(AudioClip clip, float value = 0f, Transform from = null, float randomPitchFactor = 1f)
    {
        lastClip = clip;
        if (from != null)
            SetTrans(from);
        if (source == null)
        {
            Transform host = trans;
            if (host == null && SoundCloud.inst != null)
                host = SoundCloud.inst.transform;
            // With no transform and no SoundCloud, nothing plays, but lastClip is still set.
            if (host == null)
                return;
            if (!sources.TryGetValue(host, out source) || source == null)
            {
                source = host.gameObject.AddComponent<AudioSource>();
                sources[host] = source;
            }
        }
        float pitch = 1f;
        float volume = 1f;
        if (preset != null)
        {
            float mid = (preset.minPitch + preset.maxPitch) * 0.5f;
            // E.g. a spread of 0.8-1.2 has mid 1.0; a roll of 1.1 with factor 0.5 gives 1.05.
            // Factor 0 always gives the mid.
            pitch = mid + (Random.Range(preset.minPitch, preset.maxPitch) - mid) * randomPitchFactor;
            volume = Random.Range(preset.minVolume, preset.maxVolume);
        }
        source.clip = clip;
        // Value 1 doubles the pitch, e.g. 1.05 becomes 2.1. Values outside 0..1 are clamped.
        source.pitch = pitch * (1f + Mathf.Clamp01(value));
        source.volume = volume;
        source.Play();
    }

    public void Stop()
    {
        if (source != null)
            source.Stop();
    }
}
