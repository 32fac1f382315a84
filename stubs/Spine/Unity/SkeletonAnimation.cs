// Stand-in for Spine-Unity's SkeletonRenderer and SkeletonAnimation (the Spine runtime is not on this machine): a scene component holding a skeleton and its animation state, advanced each frame; nothing is drawn.
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.StandIn;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [System.NonSerialized] public bool valid;
        [System.NonSerialized] public Skeleton skeleton;

        public SkeletonRenderer() { SpineFrames.Touch(); }

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        void Awake() => Initialize(false);

        // Builds the skeleton from skeletonDataAsset (a blank placeholder asset when none is assigned, as every scene skeleton has one).
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            if (skeletonDataAsset == null)
            {
                skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                skeletonDataAsset.name = (gameObject != null ? gameObject.name : "skeleton") + "_SkeletonData";
            }
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            valid = true;
            // The placeholder skeleton draws a 1×1 unit box around its origin (what Renderer.bounds reports).
            MeshRenderer meshRenderer = gameObject != null ? GetComponent<MeshRenderer>() : null;
            if (meshRenderer != null) meshRenderer.standInLocalBounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISpineAnimated
    {
        [System.NonSerialized] public Spine.AnimationState state;
        [SerializeField] string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        // The name of the animation on track 0; setting it plays that animation (with `loop`), an empty name clears the track.
        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                Initialize(false);
                if (_animationName == value)
                {
                    TrackEntry entry = state.GetCurrent(0);
                    if (entry != null && entry.Loop == loop) return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void ISpineAnimated.Advance(float deltaTime)
        {
            Initialize(false);
            state.Update(deltaTime * timeScale);
        }
    }

    // A component whose animation state the stand-in advances once a frame.
    internal interface ISpineAnimated
    {
        void Advance(float deltaTime);
    }

    // Advances every active, enabled skeleton component by the frame's deltaTime (after the scripts' Update and coroutines).
    internal static class SpineFrames
    {
        static SpineFrames() { Engine.OnUpdate(AdvanceAll); }

        internal static void Touch() { }

        static void AdvanceAll()
        {
            float delta = Time.deltaTime;
            var animated = new List<Component>();
            foreach (Component c in Lifecycle.all)
                if (c is ISpineAnimated) animated.Add(c);
            foreach (Component c in animated)
            {
                if (c.destroyed || !c.awoken || !(c is Behaviour b) || !b.enabled || c.gameObject == null || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) continue;
                try { ((ISpineAnimated)c).Advance(delta); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }
}
