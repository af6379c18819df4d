// Stand-in for Spine.Unity.SkeletonDataAsset (spine-unity, not rebuilt): the placeholder skeleton of a unit whose
// Spine art is missing: bones, slots, skins and animation lengths as plain lists.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        // Parents before children.
        public BoneInfo[] bones = new BoneInfo[0];
        public SlotInfo[] slots = new SlotInfo[0];
        // Named skins; the default skin holds each slot's setup attachment.
        public SkinInfo[] skins = new SkinInfo[0];
        public AnimationInfo[] animations = new AnimationInfo[0];

        public float GetDuration(string animationName)
        {
            foreach (AnimationInfo a in animations)
            {
                if (a.name == animationName)
                    return a.duration;
            }
            return 1f;
        }

        [Serializable]
        public class BoneInfo
        {
            public string name;
            public string parent;
            public float x, y, rotation;

            public BoneInfo(string name, string parent, float x, float y, float rotation = 0f)
            {
                this.name = name;
                this.parent = parent;
                this.x = x;
                this.y = y;
                this.rotation = rotation;
            }
        }

        [Serializable]
        public class SlotInfo
        {
            public string name;
            public string bone;
            public string attachment;

            public SlotInfo(string name, string bone, string attachment)
            {
                this.name = name;
                this.bone = bone;
                this.attachment = attachment;
            }
        }

        [Serializable]
        public class SkinInfo
        {
            public string name;
            // Pairs of slot name and attachment name.
            public string[] attachments;

            public SkinInfo(string name, params string[] attachments)
            {
                this.name = name;
                this.attachments = attachments;
            }
        }

        [Serializable]
        public class AnimationInfo
        {
            public string name;
            public float duration;

            public AnimationInfo(string name, float duration)
            {
                this.name = name;
                this.duration = duration;
            }
        }
    }
}
