// Stand-in for UnityEngine.ContactFilter2D (Unity engine, not rebuilt): layer and trigger filtering of queries.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        internal bool Passes(Collider2D c)
        {
            return (!useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0) && (useTriggers || !c.isTrigger);
        }
    }
}
