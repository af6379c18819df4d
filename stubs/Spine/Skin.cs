// Stand-in for Spine.Skin (Spine runtime, not rebuilt): attachments by slot index and name.
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        public readonly string Name;
        internal readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            // A null name is kept here; the Spine runtime throws ArgumentNullException.
            Name = name;
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment;
            attachments.TryGetValue((slotIndex, name), out attachment);
            return attachment;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
