/*
 * Drives decorative props in an environment, which are either Spine skeletons or plain sprites.
 * PlayIdleLoopAnimations starts the Spine idle loops. PlayTouchAnimationOnObjectTouched plays a
 * one-shot reaction on the prop nearest to a touch point within touchMinDistance, and Spine props
 * are checked before sprites. PlayEndingAnimations switches every prop to its ending animation.
 * Each element keeps a busy flag so that touch animations do not overlap. Start builds the ground
 * of the assigned ZippyTerrain2D, if there is one.
 */
using System;
using DG.Tweening;
using MM.Constants;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace FENROREX {
    [RequireComponent(typeof(ABCEnvironmentSettings))]
    public class ABCEnvironmentPropsSettings : MonoBehaviour {

        [Serializable]
        public class SpineEnvironmentElement {
            /// <summary>
            /// A prop animated through its Spine skeleton; every call is skipped when no skeleton
            /// is assigned.
            /// </summary>
            public SkeletonAnimation skeleton;

            [SpineAnimation(dataField = "skeleton")] public string idleLoopAnimation,
                                                                  touchAnimation,
                                                                  endingAnimation,
                                                                  afterEndingLoopAnimation;

            /// <summary>
            /// True while a touch animation is running; the Complete handler clears it.
            /// </summary>
            private bool m_playingAnimation;

            public void PlayIdleAnimationLoop() {
                if (skeleton) {
                    skeleton.AnimationState.SetAnimation(0, idleLoopAnimation, true);
                }
            }

            public void PlayTouchAnimation() {
                if (skeleton && !m_playingAnimation) {
                    m_playingAnimation = true;
                    // Complete fires when the non-looping touch clip ends, which frees the prop
                    // for the next touch.
                    skeleton.AnimationState.SetAnimation(0, touchAnimation, false).Complete += SetNotPlayingAnimation;
                    // Queues the idle loop on the same track so the prop returns to idle right
                    // after the touch clip.
                    skeleton.AnimationState.AddAnimation(0, idleLoopAnimation, true, 0f);
                }
            }

            public void PlayEndingAnimation() {
                if (skeleton) {
                    // With an after-ending loop, the ending plays once and then hands over to that
                    // loop; without one, the ending clip itself loops.
                    if (!string.IsNullOrEmpty(afterEndingLoopAnimation)) {
                        skeleton.AnimationState.SetAnimation(0, endingAnimation, false);
                        skeleton.AnimationState.AddAnimation(0, afterEndingLoopAnimation, true, 0f);
                    } else {
                        skeleton.AnimationState.SetAnimation(0, endingAnimation, true);
                    }
                }
            }

            private void SetNotPlayingAnimation(TrackEntry entry) {
                m_playingAnimation = false;
            }
        }

        [Serializable]
        public class SpriteEnvironmentElement {

            public enum AnimationType {
                none,
                jump,
                rotate360,
                scale,
                shake,
                rotate
            }

            /// <summary>
            /// A prop animated by tweening its sprite's transform with one of the AnimationType
            /// presets.
            /// </summary>
            public SpriteRenderer spriteRend;

            public AnimationType touchAnimation, endingAnimation;

            private bool m_playingAnimation;

            public float touchAnimationValue = 1f, touchAnimationTime = 0.75f;

            public float endingAnimationValue = 1f, endingAnimationTime = 0.75f;

            public void PlayTouchAnimation() {
                PlayAnimation(touchAnimationValue, touchAnimationTime);
            }

            public void PlayEndingAnimation() {
                PlayAnimation(endingAnimationValue, endingAnimationTime, true);
            }

            /// <summary>
            /// The ending plays endingAnimation, looped; a touch plays touchAnimation once. The
            /// busy flag stops overlapping tweens on the same transform.
            /// </summary>
            private void PlayAnimation(float value, float time, bool loop = false) {
                if (spriteRend && !m_playingAnimation) {
                    m_playingAnimation = true;
                    Tweener sprTween = null;
                    // loop is true only for the ending call, so it selects endingAnimation;
                    // otherwise touchAnimation is used.
                    switch (loop ? endingAnimation : touchAnimation) {
                    case AnimationType.none:
                        // none has no tween that could clear the flag, so the flag is cleared here
                        // or the element would stay busy.
                        SetNotPlayingAnimation();
                        break;
                    case AnimationType.jump:
                        // Jumps once to height value over time and lands at the starting position;
                        // the ending version yoyos this forever.
                        Sequence seqr = spriteRend.transform.DOJump(spriteRend.transform.position, value, 1, time).SetEase(Ease.OutCirc).OnComplete(SetNotPlayingAnimation);
                        if (loop) {
                            seqr.SetLoops(-1, LoopType.Yoyo);
                        }
                        break;
                    case AnimationType.rotate360:
                        sprTween = spriteRend.transform.DORotate(Vectors.ThreeSixtyZ, time, RotateMode.FastBeyond360).SetEase(Ease.InOutSine).OnComplete(SetNotPlayingAnimation);
                        if (loop) {
                            // The looping version switches to a linear ease so that successive
                            // full turns run at an even speed.
                            sprTween.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
                        }
                        break;
                    case AnimationType.scale:
                        // Scales to value over half the time and back over the other half, so the
                        // whole pulse takes time; with defaults that is 0.375 s each way.
                        sprTween = spriteRend.transform.DOScale(Vectors.One * value, time / 2).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo).OnComplete(SetNotPlayingAnimation);
                        if (loop) {
                            // Infinite loops never complete, so OnComplete does not fire and the
                            // busy flag stays set, which means later touches on this sprite do
                            // nothing.
                            sprTween.SetLoops(-1, LoopType.Yoyo);
                        }
                        break;
                    case AnimationType.shake:

                        sprTween = spriteRend.transform.DOShakeRotation(time, value).OnComplete(SetNotPlayingAnimation);
                        if (loop) {
                            sprTween.SetLoops(-1, LoopType.Restart);
                        }
                        break;
                    case AnimationType.rotate:
                        // Turns to z = value over half the time and yoyos back, for example 0 to 1
                        // degree and back to 0 within 0.75 s by default.
                        sprTween = spriteRend.transform.DORotate(new Vector3(0, 0, value), time / 2, RotateMode.Fast).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).OnComplete(SetNotPlayingAnimation);
                        if (loop) {
                            sprTween.SetLoops(-1, LoopType.Yoyo);
                        }
                        break;
                    }
                }
            }

            private void SetNotPlayingAnimation() {
                m_playingAnimation = false;
            }
        }

        public SpineEnvironmentElement[] spineAnimations;

        public SpriteEnvironmentElement[] spriteAnimations;

        public ZippyTerrain2D zippyTerrain;

        /// <summary>
        /// The radius in world units within which a touch selects a prop.
        /// </summary>
        public float touchMinDistance = 3f;

        private void Start() {
            InitZippyTerrain();
        }

        public void PlayIdleLoopAnimations() {
            //Play spine animations
            if (spineAnimations != null) {
                for (int i = 0; i < spineAnimations.Length; i++) {
                    spineAnimations[i].PlayIdleAnimationLoop();
                }
            }
        }

        public void PlayEndingAnimations() {
            if (spineAnimations != null) {
                for (int i = 0; i < spineAnimations.Length; i++) {
                    spineAnimations[i].PlayEndingAnimation();
                }
            }
            if (spriteAnimations != null) {
                for (int i = 0; i < spriteAnimations.Length; i++) {
                    spriteAnimations[i].PlayEndingAnimation();
                }
            }
        }

        public void PlayTouchAnimationOnObjectTouched(Vector3 touchWorldPos) {
            //Check spine props
            if (spineAnimations != null) {
                // Starting the search at the radius keeps out anything farther away. Because the
                // comparison uses <=, an equal distance found later replaces an earlier one. For
                // example, props at distances 2 and 1 with radius 3 select the one at 1.
                float minDistance = touchMinDistance;
                SpineEnvironmentElement element = null;
                for (int i = 0; i < spineAnimations.Length; i++) {
                    if (spineAnimations[i] == null || !spineAnimations[i].skeleton) {
                        continue;
                    }
                    // Vector2.Distance compares x and y only, so depth differences do not count.
                    float distance = Vector2.Distance(touchWorldPos, spineAnimations[i].skeleton.transform.position);
                    if (distance <= minDistance) {
                        element = spineAnimations[i];
                        minDistance = distance;
                    }
                }
                if (element != null) {
                    element.PlayTouchAnimation();
                    // A Spine hit ends the search, so a sprite prop is never animated by the same
                    // touch.
                    return;
                }
            }
            //Check sprite props
            if (spriteAnimations != null) {
                float minDistance = touchMinDistance;
                SpriteEnvironmentElement element = null;
                for (int i = 0; i < spriteAnimations.Length; i++) {
                    if (spriteAnimations[i] == null || !spriteAnimations[i].spriteRend) {
                        continue;
                    }
                    float distance = Vector2.Distance(touchWorldPos, spriteAnimations[i].spriteRend.transform.position);
                    if (distance <= minDistance) {
                        element = spriteAnimations[i];
                        minDistance = distance;
                    }
                }
                if (element != null) {
                    element.PlayTouchAnimation();
                }
            }
        }

        public void InitZippyTerrain() {
            // Without an assigned terrain, no ground is built.
            if (zippyTerrain) zippyTerrain.CreateGround();
        }
    }
}
