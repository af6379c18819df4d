/*
 * Plays one music track through the music source and fades its volume with a single coroutine.
 * Starting a new fade stops the running one, so the latest call wins. Fades use unscaled time, so
 * they still run while the game's time scale is zero, and a fade to zero stops the source when it
 * ends.
 */
using System.Collections;
using UnityEngine;

public class SoundCloud : MonoBehaviour
{
    public static SoundCloud inst;

    public AudioSource music;
    public float musicVolume = 1f;

    Coroutine fading;

    void Awake()
    {
        inst = this;
    }

    void OnDestroy()
    {
        if (inst == this)
            inst = null;
    }

    public void PlayMusic(float fadeTime, AudioClip clip)
    {
        // A different clip stops the source, so the PlayMusic call below restarts it from silence.
        if (music.clip != clip)
        {
            music.Stop();
            music.clip = clip;
        }
        PlayMusic(fadeTime);
    }

    // Starts the current track if it is not playing and fades it in
    public void PlayMusic(float fadeTime)
    {
        if (!music.isPlaying)
        {
            music.volume = 0f;
            music.Play();
        }
        Fade(musicVolume, fadeTime);
    }

    public void StopMusic(float fadeTime)
    {
        Fade(0f, fadeTime);
    }

    void Fade(float target, float time)
    {
        if (fading != null)
            StopCoroutine(fading);
        fading = StartCoroutine(FadeCoroutine(target, time));
    }

    IEnumerator FadeCoroutine(float target, float time)
    {
        float start = music.volume;
        float t = 0f;
        while (t < time)
        {
            t += Time.unscaledDeltaTime;
            music.volume = Mathf.Lerp(start, target, t / time);
            yield return null;
        }
        music.volume = target;
        if (target == 0f)
            music.Stop();
        fading = null;
    }
}
