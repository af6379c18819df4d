// Stand-in for Spine.TrackEntry (Spine runtime, not rebuilt): one animation playing on a track.
namespace Spine
{
    public class TrackEntry
    {
        public readonly int TrackIndex;
        public readonly string AnimationName;
        public readonly float AnimationEnd;
        public bool Loop;
        public float TrackTime;

        internal TrackEntry(int trackIndex, string animationName, float animationEnd, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            AnimationEnd = animationEnd;
            Loop = loop;
        }

        public override string ToString()
        {
            return AnimationName;
        }
    }
}
