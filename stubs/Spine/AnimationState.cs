// Stand-in for Spine.AnimationState (Spine runtime, not rebuilt): runs each track's animation for its placeholder
// length and raises Complete at its end (at each loop's end when looping).
using System.Collections.Generic;
using Spine.Unity;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly SkeletonDataAsset data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonDataAsset data)
        {
            this.data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(data.GetDuration(animationName), loop);
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                    continue;
                float before = entry.TrackTime;
                // The delta is added as given, while Spine's Update first multiplies it by the
                // state's and the entry's TimeScale.
                entry.TrackTime += delta;
                bool complete = entry.Loop
                    ? (int)(entry.TrackTime / entry.AnimationEnd) > (int)(before / entry.AnimationEnd)
                    : before < entry.AnimationEnd && entry.TrackTime >= entry.AnimationEnd;
                if (complete && Complete != null)
                    Complete(entry);
            }
        }
    }
}
