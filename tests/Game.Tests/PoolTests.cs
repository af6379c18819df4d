/*
 * Builds a MegaPool from a PoolSet with one prefab under an inactive parent. It then checks
 * lending, returning, adding a pool at run time and asking for an unknown key. During the build,
 * the pool becomes the set's inst.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PoolTests
{
    [Fact]
    public void MegaPoolHandsOutClonesTakesThemBackAndRefusesWrongKeys()
    {
        Engine.Reset();
        MegaPool pool = null;
        GameObject coin = null;
        Engine.Build(() =>
        {
            GameObject prefabs = new GameObject("Prefabs");
            // The inactive parent keeps the prefab itself out of play, and the clones handed out
            // also start inactive.
            prefabs.SetActive(false);
            coin = new GameObject("Coin");
            coin.transform.SetParent(prefabs.transform);
            PoolSet set = ScriptableObject.CreateInstance<PoolSet>();
            set.poolSets = new[] { new PoolSet.Pool { key = "Coin", prefab = coin, initPoolSize = 2 } };
            pool = new GameObject("Pool").AddComponent<MegaPool>();
            pool.poolSet = set;
        });
        Assert.Same(pool, pool.poolSet.inst);

        Transform field = new GameObject("Field").transform;
        IPoolable first = pool.GetObject("Coin", field);
        Assert.NotSame(coin, first.GetGameObject());
        Assert.False(first.GetGameObject().activeSelf);
        Assert.Same(field, first.GetTransform().parent);

        // Returning takes the clone off the field. With an initial size of 2, the next two gets
        // hand out the spare clone and then first again, and a third get is a new object.
        first.ReturnToPool();
        Assert.NotSame(field, first.GetTransform().parent);
        pool.GetObject("Coin");
        Assert.Same(first, pool.GetObject("Coin"));
        Assert.NotSame(first, pool.GetObject("Coin"));

        pool.AddPool("Arrow", coin, 1);
        Assert.NotNull(pool.GetObject("Arrow"));

        List<string> errors = new List<string>();
        Application.LogCallback log = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        IPoolable none = pool.GetObject("Nothing");
        // The handler is removed right after the call, so only the error from that call is
        // collected.
        Application.logMessageReceived -= log;
        Assert.Null(none);
        Assert.Contains("Incorrect key: Nothing", errors);
    }
}
