// Stand-in for spine-unity's AttachmentTools (Spine.Unity.Modules.AttachmentTools, not rebuilt): skin cloning and
// attachments remapped to a Unity sprite.
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentTools
    {
        // A new skin with the entries of the skeleton's current skin.
        public static Skin GetClonedSkin(this Skeleton skeleton, string newName)
        {
            Skin clone = new Skin(newName);
            if (skeleton.Skin != null)
            {
                foreach (var entry in skeleton.Skin.attachments)
                    clone.attachments[entry.Key] = entry.Value;
            }
            return clone;
        }

        // A new attachment showing the sprite with the material; named after the sprite.
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true)
        {
            Attachment clone = new Attachment(sprite.name);
            clone.sprite = sprite;
            clone.material = sourceMaterial;
            return clone;
        }
    }
}
