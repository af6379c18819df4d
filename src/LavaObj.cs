/*
 * Damages every IDamagable overlapping dmgCollider once per lavaSet.dmgPeriod seconds. The
 * coroutine starts in Start and loops for the object's lifetime. When SparksNet.rt exists, only
 * the instance with rtLead set applies damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaObj : MonoBehaviour
{
    public LavaSet lavaSet;
    public Collider2D dmgCollider;

    IEnumerator DamagePeriodically()
    {
        // Reused every tick; overlaps beyond 20 colliders are not reported.
        Collider2D[] colls = new Collider2D[20];
        while (true)
        {
            if((SparksNet.rt != null) && !BaseGameController.inst.rtLead)
            {
                yield return new WaitForSeconds(lavaSet.dmgPeriod);
                continue;
            }

            int size = dmgCollider.OverlapCollider(lavaSet.contFilter, colls);
            for (int i = 0; i < size; i++)
            {
                IDamagable damagable = colls[i].GetComponent<IDamagable>();
                if (damagable != null)
                {
                    // The float overload of Random.Range returns a value between dmgMin and
                    // dmgMax, both inclusive.
                    damagable.Damage(UnityEngine.Random.Range(lavaSet.dmgMin, lavaSet.dmgMax));
                }
            }
            yield return new WaitForSeconds(lavaSet.dmgPeriod);
        }
    }

    void Start()
    {
        StartCoroutine(DamagePeriodically());
    }
}
