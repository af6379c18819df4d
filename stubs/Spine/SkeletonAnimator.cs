// Stand-in for Spine.Unity.SkeletonAnimator (spine-unity, not rebuilt): the skeleton of a unit played by the
// Unity Animator. Each frame it poses the bones (the placeholder pose is the setup pose) and raises UpdateLocal.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : SkeletonRenderer, ISkeletonAnimation
    {
        public event UpdateBonesDelegate UpdateLocal;

        void Update()
        {
            if (!valid)
                return;
            foreach (Bone bone in skeleton.bones)
            {
                bone.AppliedRotation = bone.Rotation;
                bone.SetToSetupPose();
            }
            if (UpdateLocal != null)
                UpdateLocal(this);
        }
    }
}
