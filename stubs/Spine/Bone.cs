// Stand-in for Spine.Bone (Spine runtime, not rebuilt): local position and rotation, world values in skeleton
// space through the parent chain (bone scale is not modelled).
using System;
using Spine.Unity;

namespace Spine
{
    public class Bone
    {
        internal readonly SkeletonDataAsset.BoneInfo data;
        public readonly Bone parent;
        public float X, Y, Rotation;
        // The rotation the skeleton showed in the last frame, before this frame's pose was applied.
        public float AppliedRotation;

        internal Bone(SkeletonDataAsset.BoneInfo data, Bone parent)
        {
            this.data = data;
            this.parent = parent;
            SetToSetupPose();
            AppliedRotation = Rotation;
        }

        public string Name
        {
            get { return data.name; }
        }

        /// <summary>
        /// World values are computed from the parent chain on every read; Spine caches them when
        /// UpdateWorldTransform runs.
        /// </summary>
        public float WorldRotationX
        {
            get { return parent == null ? Rotation : parent.WorldRotationX + Rotation; }
        }

        public float WorldX
        {
            get { return parent == null ? X : parent.WorldX + X * Cos(parent.WorldRotationX) - Y * Sin(parent.WorldRotationX); }
        }

        public float WorldY
        {
            get { return parent == null ? Y : parent.WorldY + X * Sin(parent.WorldRotationX) + Y * Cos(parent.WorldRotationX); }
        }

        // The local rotation that a child of this bone needs to point at the given world rotation.
        public float WorldToLocalRotation(float worldRotation)
        {
            return worldRotation - WorldRotationX;
        }

        public void SetToSetupPose()
        {
            X = data.x;
            Y = data.y;
            Rotation = data.rotation;
        }

        static float Cos(float degrees)
        {
            return (float)Math.Cos(degrees * Math.PI / 180.0);
        }

        static float Sin(float degrees)
        {
            return (float)Math.Sin(degrees * Math.PI / 180.0);
        }

        public override string ToString()
        {
            return data.name;
        }
    }
}
