// Stand-in for Spine.TrackEntry (Spine runtime, not rebuilt): one animation playing on a track.
namespace Spine
{
    public class TrackEntry
    {
        public readonly float AnimationEnd;
        public bool Loop;
        public float TrackTime;

        internal TrackEntry(float animationEnd, bool loop)
        {
            AnimationEnd = animationEnd;
            Loop = loop;
        }
    }
}
