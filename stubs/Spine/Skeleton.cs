// Stand-in for Spine.Skeleton (Spine runtime, not rebuilt): the bones, slots and skins of a placeholder skeleton.
using System;
using System.Collections.Generic;
using Spine.Unity;

namespace Spine
{
    public class Skeleton
    {
        public readonly List<Bone> bones = new List<Bone>();
        public readonly List<Slot> slots = new List<Slot>();
        public readonly Skin defaultSkin = new Skin("default");
        readonly List<Skin> skins = new List<Skin>();
        public float r = 1f, g = 1f, b = 1f, a = 1f;

        public Skin Skin { get; private set; }

        public Skeleton(SkeletonDataAsset data)
        {
            foreach (SkeletonDataAsset.BoneInfo info in data.bones)
                bones.Add(new Bone(info, FindBone(info.parent)));
            foreach (SkeletonDataAsset.SlotInfo info in data.slots)
            {
                if (info.attachment != null)
                    defaultSkin.SetAttachment(slots.Count, info.attachment, new Attachment(info.attachment));
                slots.Add(new Slot(info, FindBone(info.bone)));
            }
            foreach (SkeletonDataAsset.SkinInfo info in data.skins)
            {
                Skin skin = new Skin(info.name);
                for (int i = 0; i + 1 < info.attachments.Length; i += 2)
                    skin.SetAttachment(FindSlotIndex(info.attachments[i]), info.attachments[i + 1], new Attachment(info.attachments[i + 1]));
                skins.Add(skin);
            }
            for (int i = 0; i < slots.Count; i++)
            {
                string name = slots[i].data.attachment;
                slots[i].attachment = name == null ? null : GetAttachment(i, name);
            }
        }

        public Bone FindBone(string boneName)
        {
            // A null boneName gives null or a bone whose Name is null in this stub, unlike Spine's
            // FindBone, which throws ArgumentNullException.
            foreach (Bone bone in bones)
            {
                if (bone.Name == boneName)
                    return bone;
            }
            return null;
        }

        public Slot FindSlot(string slotName)
        {
            int i = FindSlotIndex(slotName);
            return i < 0 ? null : slots[i];
        }

        public int FindSlotIndex(string slotName)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Name == slotName)
                    return i;
            }
            return -1;
        }

        public void SetSkin(string skinName)
        {
            foreach (Skin skin in skins)
            {
                if (skin.Name == skinName)
                {
                    SetSkin(skin);
                    return;
                }
            }
            throw new ArgumentException("Skin not found: " + skinName);
        }

        // Each slot shows the new skin's attachment of the name it shows now (or its setup name), where there is one.
        public void SetSkin(Skin newSkin)
        {
            // A null newSkin throws here once any slot has an attachment name, while Spine's
            // SetSkin accepts null and leaves the slots as they are.
            for (int i = 0; i < slots.Count; i++)
            {
                Slot slot = slots[i];
                string name = slot.attachment != null ? slot.attachment.Name : slot.data.attachment;
                Attachment attachment = name == null ? null : newSkin.GetAttachment(i, name);
                if (attachment != null)
                    slot.attachment = attachment;
            }
            Skin = newSkin;
        }

        // Looks in the current skin, then in the default skin; null when neither has it.
        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            Attachment attachment = Skin == null ? null : Skin.GetAttachment(slotIndex, attachmentName);
            return attachment ?? defaultSkin.GetAttachment(slotIndex, attachmentName);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            int i = FindSlotIndex(slotName);
            if (i < 0)
                throw new ArgumentException("Slot not found: " + slotName);
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(i, attachmentName);
                if (attachment == null)
                    throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            }
            slots[i].attachment = attachment;
        }
    }
}
