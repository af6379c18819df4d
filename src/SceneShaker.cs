using System.Collections.Generic;
using UnityEngine;

// Shakes the noised objects near a blow, longer the stronger and closer it is
public static class SceneShaker
{
    public static List<PerlinNoisedObj> shakables = new List<PerlinNoisedObj>();

    public static void Shake(Vector2 pos, float force = 1f)
    {
        for (int i = 0; i < shakables.Count; i++)
        {
            PerlinNoisedObj obj = shakables[i];
            float dist = Vector2.Distance(pos, obj.transform.position);
            if (dist < obj.shakeRange)
                obj.Noise(force * (1f - dist / obj.shakeRange));
        }
    }
}
