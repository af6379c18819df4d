/*
 * Shakable object: while enabled it is registered in SceneShaker.shakables. Noise makes it jitter
 * around its rest position with Perlin noise, fading linearly to zero over the given time.
 */
using UnityEngine;

public class PerlinNoisedObj : MonoBehaviour
{
    public float amplitude = 0.1f;
    public float frequency = 10f;
    public float shakeRange = 5f; // how far a scene shake still reaches it

    Vector3 restPos;
    float noiseTime;
    float noiseLeft;

    void OnEnable()
    {
        SceneShaker.shakables.Add(this);
    }

    void OnDisable()
    {
        SceneShaker.shakables.Remove(this);
        if (noiseLeft > 0)
        {
            noiseLeft = 0;
            // Disabling in the middle of a shake snaps the object back, so it is not left offset.
            transform.localPosition = restPos;
        }
    }

    public void Noise(float time)
    {
        // The rest position is taken only when idle, so an overlapping shake does not treat the
        // shifted position as the rest position.
        if (noiseLeft <= 0)
            restPos = transform.localPosition;
        // A longer remaining shake is not shortened: with 2 s left, Noise(1) keeps 2 s.
        noiseTime = Mathf.Max(noiseLeft, time);
        noiseLeft = noiseTime;
    }

    void Update()
    {
        if (noiseLeft <= 0)
            return;
        noiseLeft -= Time.deltaTime;
        if (noiseLeft <= 0)
        {
            transform.localPosition = restPos;
            return;
        }
        float t = Time.time * frequency;
        // PerlinNoise gives roughly 0 to 1, which is mapped to -1 to 1 on each axis.
        Vector3 shift = new Vector3(Mathf.PerlinNoise(t, 0.5f) * 2f - 1f, Mathf.PerlinNoise(0.5f, t) * 2f - 1f, 0f);
        // The offset scales with noiseLeft / noiseTime, so at half the time left the offset is
        // half the amplitude.
        transform.localPosition = restPos + shift * amplitude * (noiseLeft / noiseTime);
    }
}
