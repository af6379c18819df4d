/*
 * Asset listing each pool's key, prefab and starting size, plus the MegaPool currently registered
 * for it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PoolSet", menuName = "Settings/PoolSet")]
public class PoolSet : ScriptableObject
{
    [System.Serializable]
    public class Pool
    {
        public string key;
        public GameObject prefab;
        public int initPoolSize;
    }
    [HideInInspector]
    public MegaPool inst;
    public Pool[] poolSets;
}
