// Stand-in for Spine-Unity's SkeletonDataAsset and AtlasAsset (the Spine runtime is not on this machine): assets whose placeholder holds skeleton data for any animation, skin or region name.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        public float scale = 0.01f;
        public float defaultMix;

        [System.NonSerialized] SkeletonData skeletonData;
        [System.NonSerialized] AnimationStateData stateData;

        internal static UnityEngine.Object StandInPlaceholder() => CreateInstance<SkeletonDataAsset>();

        // The same data for every skeleton built from this asset, made on first use.
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null) skeletonData = new SkeletonData(name);
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null) stateData = new AnimationStateData(GetSkeletonData(false)) { DefaultMix = defaultMix };
            return stateData;
        }

        public void Clear() { skeletonData = null; stateData = null; }
    }

    public class AtlasAsset : ScriptableObject
    {
        [System.NonSerialized] Atlas atlas;

        internal static UnityEngine.Object StandInPlaceholder() => CreateInstance<AtlasAsset>();

        public Atlas GetAtlas()
        {
            if (atlas == null) atlas = new Atlas();
            return atlas;
        }

        public void Clear() { atlas = null; }
    }
}
