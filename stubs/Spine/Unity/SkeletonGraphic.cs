// Stand-in for Spine-Unity's SkeletonGraphic (the Spine runtime is not on this machine): a UI graphic holding a skeleton and its animation state, advanced each frame; nothing is drawn.
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic, ISpineAnimated
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        [System.NonSerialized] protected Skeleton skeleton;
        [System.NonSerialized] protected Spine.AnimationState state;

        public SkeletonGraphic() { SpineFrames.Touch(); }

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }
        public bool IsValid => skeleton != null;

        // Builds the skeleton and state from skeletonDataAsset (a blank placeholder when none is assigned) and plays startingAnimation.
        public void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite) return;
            if (skeletonDataAsset == null)
            {
                skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                skeletonDataAsset.name = (gameObject != null ? gameObject.name : "skeleton") + "_SkeletonData";
            }
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        void ISpineAnimated.Advance(float deltaTime)
        {
            Initialize(false);
            if (freeze) return;
            state.Update(deltaTime * timeScale);
        }
    }
}
