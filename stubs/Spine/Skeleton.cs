// Stand-in for Spine's Skeleton, Slot and Bone (the Spine runtime is not on this machine): a skeleton instance that keeps its skin, colours, slots and bones.
using System;

namespace Spine
{
    public class Skeleton
    {
        public SkeletonData data;
        public Skin skin;
        public float r = 1, g = 1, b = 1, a = 1;
        readonly ExposedList<Slot> slots = new ExposedList<Slot>();
        readonly ExposedList<Bone> bones = new ExposedList<Bone>();

        public Skeleton(SkeletonData data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
            bones.Add(new Bone("root", this));
        }

        public SkeletonData Data => data;
        public Skin Skin { get => skin; set => SetSkin(value); }
        public ExposedList<Slot> Slots => slots;
        public ExposedList<Bone> Bones => bones;
        public float R { get => r; set => r = value; }
        public float G { get => g; set => g = value; }
        public float B { get => b; set => b = value; }
        public float A { get => a; set => a = value; }

        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            if (found == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            SetSkin(found);
        }
        public void SetSkin(Skin newSkin) { skin = newSkin; }

        // Placeholder skeletons have every slot and bone asked for: an unknown name adds one under the root bone.
        public Slot FindSlot(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException(nameof(slotName), "slotName cannot be null.");
            int index = FindSlotIndex(slotName);
            return slots.Items[index];
        }

        public int FindSlotIndex(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException(nameof(slotName), "slotName cannot be null.");
            for (int i = 0; i < slots.Count; i++) if (slots.Items[i].name == slotName) return i;
            slots.Add(new Slot(slotName, bones.Items[0]));
            return slots.Count - 1;
        }

        public Bone FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException(nameof(boneName), "boneName cannot be null.");
            foreach (Bone bone in bones) if (bone.name == boneName) return bone;
            var made = new Bone(boneName, this) { parent = bones.Items[0] };
            bones.Add(made);
            return made;
        }

        public Bone RootBone => bones.Count > 0 ? bones.Items[0] : null;
        public override string ToString() => data.name ?? base.ToString();
    }

    public class Slot
    {
        public string name;
        public float r = 1, g = 1, b = 1, a = 1;
        readonly Bone bone;
        Attachment attachment;

        internal Slot(string name, Bone bone) { this.name = name; this.bone = bone; }

        public string Name => name;
        public Bone Bone => bone;
        public Skeleton Skeleton => bone.Skeleton;
        public float R { get => r; set => r = value; }
        public float G { get => g; set => g = value; }
        public float B { get => b; set => b = value; }
        public float A { get => a; set => a = value; }
        public Attachment Attachment { get => attachment; set => attachment = value; }
        public override string ToString() => name;
    }

    public class Bone
    {
        public string name;
        public float x, y, rotation, scaleX = 1, scaleY = 1;
        public float worldX, worldY;
        internal Bone parent;
        readonly Skeleton skeleton;

        internal Bone(string name, Skeleton skeleton) { this.name = name; this.skeleton = skeleton; }

        public string Name => name;
        public Skeleton Skeleton => skeleton;
        public Bone Parent => parent;
        public float X { get => x; set => x = value; }
        public float Y { get => y; set => y = value; }
        public float WorldX => worldX;
        public float WorldY => worldY;

        // World position in skeleton space: the parent's world position plus the local offset (placeholder bones carry no rotation or scale).
        public void UpdateWorldTransform()
        {
            if (parent != null) parent.UpdateWorldTransform();
            worldX = (parent != null ? parent.worldX : 0f) + x;
            worldY = (parent != null ? parent.worldY : 0f) + y;
        }
        public override string ToString() => name;
    }
}
