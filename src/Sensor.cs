/*
 * Answers overlap and contact queries for one 2D collider. Results are filtered through a shared
 * ContactFilter2D, and SetMask can swap its layer mask. Every filtered query after that uses the
 * new mask, while IsPointOverlapped ignores the filter.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Sensor : MonoBehaviour
{
    public Collider2D coll;
    public ContactFilter2D contFilter;
    [HideInInspector]
    public Collider2D[] hits = new Collider2D[1];
    RaycastHit2D[] hitsCast = new RaycastHit2D[1];

    public void SetMask(LayerMask mask)
    {
        contFilter.layerMask = mask;
    }
    public int GetObjsOverlapCount()
    {
        List<Collider2D> sensorOverlaps = new List<Collider2D>();
        return coll.OverlapCollider(contFilter, sensorOverlaps);
    }
    public GameObject[] GetOverlappedObjs(int maxNum)
    {
        // OverlapCollider fills at most maxNum entries, so the result holds between zero and
        // maxNum objects.
        Collider2D[] sensorOverlaps = new Collider2D[maxNum];
        int overlapsCount;
        overlapsCount = coll.OverlapCollider(contFilter, sensorOverlaps);
        GameObject[] result = new GameObject[overlapsCount];
        for (int i = 0; i < overlapsCount; i++)
        {
            result[i] = sensorOverlaps[i].gameObject;
        }
        return result;
    }
    public bool IsPointOverlapped(Vector2 pos)
    {
        return coll.OverlapPoint(pos);
    }
    public GameObject GetOverlappedObj()
    {
        if ((coll.OverlapCollider(contFilter, hits) > 0))
        {
            return hits[0].gameObject;

        }
        return null;
    }
    public bool IsCastCont()
    {
        // Casts the collider 0.001 units along Const.V2_ZERO, skipping colliders attached to the
        // same Rigidbody2D.
        if (coll.Cast(Const.V2_ZERO, contFilter, hitsCast, 0.001f, true) > 0)
        {
            return true;
        }
        return false;
    }
    public bool IsOverlapped()
    {
        if ((coll.OverlapCollider(contFilter, hits) > 0))
        {
            return true;
        }
        return false;
    }
}
