/*
 * Dims or shrinks a sprite and blocks its spawner while anything on the chosen layers overlaps it.
 * At Start the sprite bounds fix a box at its centre, at 80% of its size. FixedUpdate tests that
 * box every tickTime seconds and acts only when the result differs from the previous test. It then
 * toggles InteractableObjectSpawner.IsInteractable and launches a fade or scale tween out, or back
 * in.
 */
using UnityEngine;
using ELLEDEX;

namespace CR
{
    public class MakeNotInteractableIfTouchingSomething : MonoBehaviour
    {
        public LayerMask layers;
        public bool touchingSomething;

        /// <summary>
        /// Box centre and size, captured once at Start; the box stays where the sprite was, even if
        /// the object moves.
        /// </summary>
        [SerializeField]
        Vector3 position, size;

        public float tickTime = 0.2f;
        float timer;

        public bool tween = true;
        public TweenType tweenType = TweenType.alpha;
        /// <summary>
        /// The alpha to fade to, or the factor applied to the current scale when tweenType is
        /// scale.
        /// </summary>
        public float tweenTargetValue = 0.25f;
        public float tweenTime = 0.5f;

        Vector3 startingScale;

        /// <summary>
        /// Result of the previous test; it starts equal to touchingSomething, so the first test
        /// reacts only to a real change.
        /// </summary>
        bool lastTouchingSomething;

        public enum TweenType
        {
            scale,
            alpha
        };

        void Start()
        {
            var renderer = GetComponent<SpriteRenderer>();
            position = new Vector2(renderer.bounds.center.x, renderer.bounds.center.y);
            size = renderer.bounds.size * 0.8f;
            startingScale = transform.localScale;
            lastTouchingSomething = touchingSomething;
        }

        void FixedUpdate()
        {
            // Accumulates step time; with the default 0.2 and a 0.02 fixed step, the overlap test
            // runs about every tenth step.
            timer += Time.deltaTime;
            if (timer < tickTime)
                return;

            timer = 0;

            var colliders = Physics2D.OverlapBoxAll(position, size, 0f, layers);
            touchingSomething = colliders.Length > 0;

            if (lastTouchingSomething != touchingSomething)
            {
                var interactableObject = GetComponent<InteractableObjectSpawner>();
                if (touchingSomething)
                {
                    if (interactableObject != null)
                    {
                        interactableObject.IsInteractable = false;
                    }

                    if (tween)
                    {

                        switch (tweenType)
                        {
                            case TweenType.alpha:
                                Tween.Launch(LeanTween.alpha(gameObject, tweenTargetValue, tweenTime).setEaseInOutSine());
                                break;
                            case TweenType.scale:
                                // Scales from the current scale, so a scale of 1 times 0.25 gives
                                // 0.25; the exit branch returns to the scale stored at Start
                                // instead.
                                Tween.Launch(LeanTween.scale(gameObject, transform.localScale * tweenTargetValue, tweenTime).setEaseInOutSine());
                                break;
                        }
                    }
                }
                else
                {
                    if (interactableObject != null)
                    {
                        interactableObject.IsInteractable = true;
                    }

                    if (tween)
                    {

                        switch (tweenType)
                        {
                            case TweenType.alpha:
                                Tween.Launch(LeanTween.alpha(gameObject, 1f, tweenTime).setEaseInOutSine());
                                break;
                            case TweenType.scale:
                                Tween.Launch(LeanTween.scale(gameObject, startingScale, tweenTime).setEaseInOutSine());
                                break;
                        }
                    }
                }

                lastTouchingSomething = touchingSomething;
            }
        }

        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
                return;

            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(position, size);
        }
    }
}
