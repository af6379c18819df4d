// Stand-in for Spine.Attachment (Spine runtime, not rebuilt): a named image on a slot; the art is missing, so it
// keeps only the sprite and material it was remapped to, if any.
using UnityEngine;

namespace Spine
{
    public class Attachment
    {
        public readonly string Name;
        public Sprite sprite;
        public Material material;

        public Attachment(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
