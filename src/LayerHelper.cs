using UnityEngine;

public static class LayerHelper
{
    // Index of the lowest layer in the mask, -1 for an empty mask
    public static int GetFirstLayerIndex(LayerMask mask)
    {
        // Bits are checked from 0 upward, e.g. mask 12 (bits 2 and 3) gives 2.
        for (int i = 0; i < 32; i++)
        {
            // For i = 31 the shift gives int.MinValue, and the != 0 test still catches it.
            if ((mask.value & (1 << i)) != 0)
                return i;
        }
        return -1;
    }
}
