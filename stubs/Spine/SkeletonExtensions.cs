// Stand-in for Spine.Unity.SkeletonExtensions (spine-unity, not rebuilt): bone positions in the Unity scene and
// skeleton colours.
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        // The bone's skeleton-space position through the skeleton object's transform (a flipped object mirrors it).
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
        {
            return spineGameObjectTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
        }

        public static Quaternion GetQuaternion(this Bone bone)
        {
            return Quaternion.Euler(0f, 0f, bone.WorldRotationX);
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.r = color.r;
            skeleton.g = color.g;
            skeleton.b = color.b;
            skeleton.a = color.a;
        }

        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r;
            slot.g = color.g;
            slot.b = color.b;
            slot.a = color.a;
        }
    }
}
