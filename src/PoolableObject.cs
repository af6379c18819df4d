/*
 * Defines what MegaPool needs from a pooled object. PoolableObject is the default component that
 * Pool adds to prefabs lacking one.
 */
using UnityEngine;

public interface IPoolable
{
    MegaPool.Pool _pool { get; set; }

    T GetComp<T>();
    GameObject GetGameObject();
    Transform GetTransform();
    void ReturnToPool();
}
public class PoolableObject : MonoBehaviour, IPoolable
{
    public MegaPool.Pool _pool { get; set; }

    public T GetComp<T>()
    {
        return GetComponent<T>();
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    /// <summary>
    /// An object with no owning pool is destroyed rather than queued.
    /// </summary>
    public void ReturnToPool()
    {
        if(_pool != null)
        {
            _pool.ReturObject(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
