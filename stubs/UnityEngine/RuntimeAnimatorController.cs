// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine, not rebuilt): a placeholder controller asset,
// a list of clips, the name of the default one and the trigger parameters.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        // The order is the priority of the clips.
        public AnimationClip[] animationClips;
        public string defaultClip;
        // The parameters of the Trigger type: set by SetTrigger or SetBool, each starts its clip once and is used up.
        public string[] triggers = new string[0];

        public RuntimeAnimatorController(string name, string defaultClip, params AnimationClip[] clips)
        {
            this.name = name;
            this.defaultClip = defaultClip;
            animationClips = clips;
        }

        internal bool IsTrigger(int id)
        {
            foreach (string t in triggers)
                if (Animator.StringToHash(t) == id)
                    return true;
            return false;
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
