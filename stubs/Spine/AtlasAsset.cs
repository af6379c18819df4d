// Stand-in for Spine.Unity.AtlasAsset (spine-unity, not rebuilt): the materials of a skeleton's texture atlas.
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        public Material[] materials = new Material[0];
    }
}
