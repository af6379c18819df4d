using System.Collections.Generic;
using UnityEngine;

// Each layer keeps its own scale; the game runs at their product
public static class TimeCtrl
{
    static Dictionary<int, float> scales = new Dictionary<int, float>();

    public static void SetScale(int layer, float scale)
    {
        scales[layer] = scale;
        float total = 1f;
        foreach (float s in scales.Values)
            total *= s;
        Time.timeScale = total;
    }
}
