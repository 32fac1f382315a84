// Stand-in for Spine-Unity's SkeletonExtensions (the Spine runtime is not on this machine): colours of skeletons and slots as Unity colours, bone positions in world space.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton s) => new Color(s.r, s.g, s.b, s.a);
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.r = color.r; skeleton.g = color.g; skeleton.b = color.b; skeleton.a = color.a;
        }

        public static Color GetColor(this Slot s) => new Color(s.r, s.g, s.b, s.a);
        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
        }

        public static Vector2 GetLocalPosition(this Bone bone) => new Vector2(bone.x, bone.y);
        public static Vector2 GetSkeletonSpacePosition(this Bone bone) => new Vector2(bone.worldX, bone.worldY);

        // The bone's skeleton-space position through the skeleton object's transform.
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
            => spineGameObjectTransform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0f));
    }
}
