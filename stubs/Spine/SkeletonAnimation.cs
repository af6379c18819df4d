// Stand-in for Spine.Unity.SkeletonAnimation (spine-unity, not rebuilt): a skeleton played by its own
// AnimationState, advanced by scaled time each frame.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] AnimationState state;

        public AnimationState AnimationState
        {
            get { return state; }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            base.Initialize(overwrite);
            state = new AnimationState(skeletonDataAsset);
        }

        void Update()
        {
            if (valid)
                state.Update(Time.deltaTime);
        }
    }
}
