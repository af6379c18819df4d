/*
 * Asset listing sound clips with minimum and maximum volume and pitch values for playing them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SoundPreset", menuName = "Settings/SoundPreset")]
public class SoundPreset : ScriptableObject
{
    public AudioClip[] clips;
    public float minVolume = 1f;
    public float maxVolume = 1f;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
}
