// Stand-in for Spine.Slot (Spine runtime, not rebuilt): the attachment a bone shows and its colour.
using Spine.Unity;

namespace Spine
{
    public class Slot
    {
        internal readonly SkeletonDataAsset.SlotInfo data;
        public readonly Bone bone;
        public Attachment attachment;
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        internal Slot(SkeletonDataAsset.SlotInfo data, Bone bone)
        {
            this.data = data;
            this.bone = bone;
        }

        public string Name
        {
            get { return data.name; }
        }

        public override string ToString()
        {
            return data.name;
        }
    }
}
