/*
 * Scene singleton owning a pool of health bars, created in Awake with initCount instances under
 * this transform; GetAttachHealthBar takes one bar from the pool.
 */
using UnityEngine;

public class HealthBarsCtrl : MonoBehaviour
{
    public static HealthBarsCtrl instance;

    public HealthBar barPrefab;
    public int initCount = 10;

    MegaPool.Pool pool;

    void Awake()
    {
        instance = this;
        pool = new MegaPool.Pool("HealthBar", barPrefab.gameObject, initCount);
        pool.holder.SetParent(transform, false);
    }

    void OnDestroy()
    {
        // Clears the static only if it still points here, so a newer instance is not lost.
        if (instance == this)
            instance = null;
    }

    public HealthBar GetAttachHealthBar()
    {
        return pool.GetObject().GetComp<HealthBar>();
    }
}
