// Stand-in for UnityEngine.MonoBehaviour (Unity engine, not rebuilt): message methods by name, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;
        [NonSerialized] internal Action update, fixedUpdate, lateUpdate;
        [NonSerialized] internal bool messagesBound;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine returns null here. Unity instead throws a NullReferenceException with
            // the message "routine is null".
            if (routine == null)
                return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }
    }
}
