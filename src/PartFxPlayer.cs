/*
 * Plays every particle system in systems and, once none of them is playing, returns the object to
 * its IPoolable pool or destroys it.
 */
using UnityEngine;

public class PartFxPlayer : MonoBehaviour
{
    public ParticleSystem[] systems;

    public void Play()
    {
        gameObject.SetActive(true);

        foreach (var system in systems)
        {
            system.Play();
        }
    }

    /// <summary>
    /// With an empty systems array the object ends on the first frame.
    /// </summary>
    void Update()
    {
        bool anyPlaying = false;
        foreach (var system in systems)
        {
            if (system.isPlaying)
            {
                anyPlaying = true;
                break;
            }
        }
        if (!anyPlaying)
        {
            IPoolable poolable = GetComponent<IPoolable>();
            if (poolable != null)
            {
                poolable.ReturnToPool ();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
