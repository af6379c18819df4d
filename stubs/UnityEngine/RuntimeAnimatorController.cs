// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine, not rebuilt): a placeholder controller asset,
// a list of clips and the name of the default one.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        // The order is the priority of the bool-driven clips.
        public AnimationClip[] animationClips;
        public string defaultClip;

        public RuntimeAnimatorController(string name, string defaultClip, params AnimationClip[] clips)
        {
            this.name = name;
            this.defaultClip = defaultClip;
            animationClips = clips;
        }

        internal AnimationClip Find(string clipName)
        {
            foreach (AnimationClip c in animationClips)
                if (c.name == clipName)
                    return c;
            return animationClips.Length > 0 && clipName == null ? animationClips[0] : null;
        }
    }
}
