/*
 * Keeps reusable instances of prefabs, grouped into pools looked up by the hash of a string key.
 * On Awake the first MegaPool for a PoolSet asset registers itself in that asset and builds one
 * Pool per entry, while any later one destroys its own GameObject. Each Pool keeps inactive
 * objects in a queue under its own holder transform and hands them out on request, instantiating
 * more when the queue is empty. Objects come back through ReturObject, usually reached via
 * IPoolable.ReturnToPool. The Get methods never activate objects, so callers must call
 * SetActive(true) themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MegaPool : MonoBehaviour
{
    /// <summary>
    /// Holds the idle instances of one prefab, each inactive and waiting in the queue until handed
    /// out again.
    /// </summary>
    public class Pool
    {
        public Queue<IPoolable> queue;
        public GameObject prefab;
        public Transform holder;
        [HideInInspector]
        public int iterator;
     
        public Pool(PoolSet.Pool _poolSet) : this(_poolSet.key, _poolSet.prefab, _poolSet.initPoolSize)
        {

        }
        public Pool(string key, GameObject pref, int initSize)
        {
            prefab = pref;
            // The holder starts as a new root GameObject, and MegaPool then reparents it under
            // itself.
            holder = new GameObject().transform;
            holder.name = key + "_holder";
            queue = new Queue<IPoolable>(initSize);

            for (int i = 0; i < initSize; i++)
            {
                queue.Enqueue(InstatiateObject(holder));
            }
        }
        /// <summary>
        /// Uses the prefab's own IPoolable component if it has one, otherwise adds a
        /// PoolableObject, and links it back to this Pool so ReturnToPool can find it. For example,
        /// with a prefab named "Bullet" and iterator at 3, the copy is named "Bullet 3" and
        /// iterator becomes 4.
        /// </summary>
        private IPoolable InstatiateObject(Transform hierarchy)
        {
            GameObject tempObject = GameObject.Instantiate(prefab, hierarchy);
            IPoolable poolable = tempObject.GetComponent<IPoolable>();
            if (poolable == null)
            {
                poolable = tempObject.AddComponent<PoolableObject>();
            }
            poolable._pool = this;
            tempObject.name = prefab.name + " " + iterator;
            iterator++;
            tempObject.SetActive(false);
            return poolable;
        }

        /// <summary>
        /// Returns a list of exactly number objects, or an empty list when number is zero or
        /// negative. Queued objects are reparented keeping their world position, whereas
        /// GetObject(hierarchy) keeps local values.
        /// </summary>
        public List<IPoolable> GetObjects(Transform hierarchy, int number)
        {
            IPoolable tempObject;
            List<IPoolable> list = new List<IPoolable>();
            for (int i = 0; i < number; i++)
            {
                if (queue.Count > 0)
                {
                    tempObject = queue.Dequeue();
                    tempObject.GetTransform().SetParent(hierarchy);
                }
                else
                {
                    tempObject = InstatiateObject(hierarchy);
                }
                list.Add(tempObject);
            }
            return list;
        }

        /// <summary>
        /// Dequeued objects are left under holder, which is also where new instances are created.
        /// </summary>
        public List<IPoolable> GetObjects(int number)
        {
            IPoolable tempObject;
            List<IPoolable> list = new List<IPoolable>();
            for (int i = 0; i < number; i++)
            {
                if (queue.Count > 0)
                {
                    tempObject = queue.Dequeue();
                }
                else
                {
                    tempObject = InstatiateObject(holder);
                }
                list.Add(tempObject);
            }
            return list;
        }

        public IPoolable GetObject()
        {
            IPoolable tempObject;
            if (queue.Count > 0)
            {
                tempObject = queue.Dequeue();
            }
            else
            {
                tempObject = InstatiateObject(holder);
            }
            return tempObject;
        }

        public IPoolable GetObject(Transform hierarchy)
        {
            IPoolable tempObject;
            if (queue.Count > 0)
            {
                tempObject = queue.Dequeue();
                tempObject.GetTransform().SetParent(hierarchy, false);
            }
            else
            {
                tempObject = InstatiateObject(hierarchy);
            }
            return tempObject;
        }

        /// <summary>
        /// Deactivates the object first, then moves it back under holder keeping local values, so
        /// it sits in the queue ready for the next Get call.
        /// </summary>
        public void ReturObject(IPoolable poolable)
        {
            GameObject tempObject = poolable.GetGameObject();
            tempObject.SetActive(false);
            if (tempObject.transform.parent != holder)
            {
                tempObject.transform.SetParent(holder, false);
            }
            queue.Enqueue(poolable);
        }
    }

    public PoolSet poolSet;

    /// <summary>
    /// Pools are keyed by key.GetHashCode(), so every lookup hashes the given string the same way.
    /// </summary>
    private Dictionary<int, Pool> dictionary;

    /// <summary>
    /// Registers this instance in the shared asset before building pools. A repeated key in
    /// poolSets makes Dictionary.Add throw.
    /// </summary>
    private void Ininitialize()
    {
        poolSet.inst = this;
        dictionary = new Dictionary<int, Pool>(poolSet.poolSets.Length);
        if (poolSet.poolSets.Length > 0)
        {
            Pool pool;
            foreach (PoolSet.Pool set in poolSet.poolSets)
            {
                pool = new Pool(set);
                pool.holder.SetParent(transform);
                dictionary.Add(set.key.GetHashCode(), pool);
            }
        }
    }

    /// <summary>
    /// A key that is already present is ignored, leaving the existing pool and its prefab
    /// unchanged.
    /// </summary>
    public void AddPool(string key, GameObject pref, int initSize)
    {
        int keyNum = key.GetHashCode();
        if (!dictionary.ContainsKey(keyNum))
        {
            Pool pool = new Pool(key, pref, initSize);
            pool.holder.SetParent(transform);
            dictionary.Add(keyNum, pool);
        }
    }
    /// <summary>
    /// Logs an error and returns null for an unknown key.
    /// </summary>
    public List<IPoolable> GetObjects(string key, Transform hierarchy, int number)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObjects(hierarchy, number);
        }
        else
        {
            Debug.LogError("Incorrect key: " + key);
            return null;
        }
    }
    public List<IPoolable> GetObjects(string key, int number)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObjects(number);
        }
        else
        {
            Debug.LogError("Incorrect key: " + key);
            return null;
        }
    }
    public IPoolable GetObject(string key)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObject();
        }
        else
        {
            Debug.LogError("Incorrect key: " + key);
            return null;
        }
    }

    /// <summary>
    /// Unlike GetObject, an unknown key returns null without logging anything.
    /// </summary>
    public IPoolable TryGetObject(string key)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObject();
        }
        return null;
    }

    public IPoolable TryGetObject(string key, Transform hierarchy)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObject(hierarchy);
        }
        return null;
    }

    public IPoolable GetObject(string key, Transform hierarchy)
    {
        Pool pool;
        if (dictionary.TryGetValue(key.GetHashCode(), out pool))
        {
            return pool.GetObject(hierarchy);
        }
        else
        {
            Debug.LogError("Incorrect key: " + key);
            return null;
        }
    }

    private void Awake()
    {
        // The PoolSet asset is shared, so its inst field lets only the first MegaPool that uses it
        // build pools.
        if (poolSet.inst == null)
        {
            Ininitialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    void OnDestroy()
    {
        // Clears inst only when this is the registered instance, so a duplicate destroyed in Awake
        // leaves the first one registered.
        if (poolSet.inst != null)
        {
            if (poolSet.inst == this)
            {
                poolSet.inst = null;
            }
        }
    }
}
