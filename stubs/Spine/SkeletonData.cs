// Stand-in for Spine's skeleton data model (the Spine runtime is not on this machine): placeholder data whose animations, skins and slots exist for any name asked.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        float duration;

        internal Animation(string name, float duration) { this.name = name; this.duration = duration; }

        public string Name => name;
        public float Duration { get => duration; set => duration = value; }
        public override string ToString() => name;
    }

    public class SkeletonData
    {
        // Length in seconds of every animation the placeholder data makes up.
        internal const float PlaceholderDuration = 1f;

        public string name;
        public Skin defaultSkin;
        readonly ExposedList<Animation> animations = new ExposedList<Animation>();
        readonly ExposedList<Skin> skins = new ExposedList<Skin>();

        internal SkeletonData(string name)
        {
            this.name = name;
            defaultSkin = new Skin("default");
            skins.Add(defaultSkin);
            animations.Add(new Animation("animation", PlaceholderDuration));
        }

        public string Name { get => name; set => name = value; }
        public ExposedList<Animation> Animations => animations;
        public ExposedList<Skin> Skins => skins;
        public Skin DefaultSkin { get => defaultSkin; set => defaultSkin = value; }

        // The placeholder holds every animation: an unknown name is added with the placeholder length.
        public Animation FindAnimation(string animationName)
        {
            animationName = animationName ?? "";
            foreach (Animation a in animations) if (a.name == animationName) return a;
            var made = new Animation(animationName, PlaceholderDuration);
            animations.Add(made);
            return made;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException(nameof(skinName), "skinName cannot be null.");
            foreach (Skin s in skins) if (s.name == skinName) return s;
            var made = new Skin(skinName);
            skins.Add(made);
            return made;
        }
    }

    public class AnimationStateData
    {
        readonly SkeletonData skeletonData;
        public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData)); }
        public SkeletonData SkeletonData => skeletonData;
        public float DefaultMix { get; set; }
        public float GetMix(Animation from, Animation to) => DefaultMix;
    }

    public class Skin
    {
        public string name;
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name) { this.name = name ?? throw new ArgumentNullException(nameof(name)); }
        public string Name => name;

        public void SetAttachment(int slotIndex, string name, Attachment attachment) => attachments[(slotIndex, name)] = attachment;

        // A placeholder skin holds a mesh for every slot and attachment name asked.
        public Attachment GetAttachment(int slotIndex, string name)
        {
            if (slotIndex < 0 || name == null) return null;
            if (!attachments.TryGetValue((slotIndex, name), out Attachment found))
                attachments[(slotIndex, name)] = found = MeshAttachment.Placeholder(name);
            return found;
        }
        public override string ToString() => name;
    }

    public abstract class Attachment
    {
        public string Name { get; }
        protected Attachment(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }
        public override string ToString() => Name;
    }

    public class MeshAttachment : Attachment
    {
        public string Path;
        public object RendererObject;
        public float RegionU, RegionV, RegionU2, RegionV2;
        public bool RegionRotate;
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
        public float r = 1, g = 1, b = 1, a = 1;
        public float[] RegionUVs = new float[0];
        public float[] UVs = new float[0];
        public bool InheritDeform;
        MeshAttachment parentMesh;

        public MeshAttachment(string name) : base(name) { }

        internal static MeshAttachment Placeholder(string name)
            => new MeshAttachment(name) { Path = name, RegionU2 = 1, RegionV2 = 1, RegionUVs = new float[] { 0, 0, 1, 0, 1, 1, 0, 1 } };

        // A linked mesh shares its parent's geometry; only the region (and so the UVs) is its own.
        public MeshAttachment ParentMesh
        {
            get => parentMesh;
            set
            {
                parentMesh = value;
                if (value != null) RegionUVs = value.RegionUVs;
            }
        }

        // Maps the mesh's 0..1 region coordinates into the atlas region (rotated regions are stored turned by 90°).
        public void UpdateUVs()
        {
            float u = RegionU, v = RegionV, width = RegionU2 - RegionU, height = RegionV2 - RegionV;
            float[] regionUVs = RegionUVs ?? new float[0];
            if (UVs == null || UVs.Length != regionUVs.Length) UVs = new float[regionUVs.Length];
            for (int i = 0; i + 1 < regionUVs.Length; i += 2)
            {
                if (RegionRotate)
                {
                    UVs[i] = u + regionUVs[i + 1] * width;
                    UVs[i + 1] = v + height - regionUVs[i] * height;
                }
                else
                {
                    UVs[i] = u + regionUVs[i] * width;
                    UVs[i + 1] = v + regionUVs[i + 1] * height;
                }
            }
        }
    }

    public class AtlasRegion
    {
        public string name;
        public float u, v, u2, v2;
        public bool rotate;
        public float offsetX, offsetY;
        public int x, y, width, height, originalWidth, originalHeight;
        public override string ToString() => name;
    }

    public class Atlas
    {
        readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        // The placeholder atlas holds a full-page 64×64 region for any name asked.
        public AtlasRegion FindRegion(string name)
        {
            foreach (AtlasRegion r in regions) if (r.name == name) return r;
            if (name == null) return null;
            var made = new AtlasRegion { name = name, u = 0, v = 0, u2 = 1, v2 = 1, width = 64, height = 64, originalWidth = 64, originalHeight = 64 };
            regions.Add(made);
            return made;
        }
    }
}
