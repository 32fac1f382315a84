/*
 * Controls the hand-held shower in the wash scene. A touch drags the shower head, turns the rain
 * on and raises the looping shower sound, and release stops them. The anchor (startPoint) slides
 * along a horizontal track, while the head (showerMover) follows the touch within maxDistance of
 * the anchor; both move through their Rigidbody2D. Each touch step asks
 * LavamaticSceneController.AllowInteraction about the touch point and stops the rain when it
 * refuses. FixedUpdate keeps the hose line drawn from the last chain link to the head.
 */
using UnityEngine;
using ELLEDEX;
using System;
using CR.Interfaces;

namespace CR
{
    public class ShowerController : MonoBehaviour, CR.Interfaces.IInteractable
    {
        public Transform startPoint;
        public Transform showerMover;
        public Transform minXBasePos;
        public Transform maxXBasePos;
        public SpriteRenderer headSprite;
        public LineRenderer lineRenderer;
        public Transform lastChain;
        public RainMaker rainMaker;

        /// <summary>
        /// When set, Awake takes maxDistance from the starting gap between anchor and head, so the
        /// scene layout defines the reach.
        /// </summary>
        public bool autoMaxDistance = true;
        public bool isUsingTool;
        public bool canUseTool = true;
        public int autoCleanMaxParticles = 5;

        public float tweenMultiply = 1.1f;
        public float tweenTime = 1f;
        public float showerMoveSpeed = 1f;
        public float maxDistance;
        /// <summary>
        /// Only the first allowed touch cancels the idle head pulse started by Tween().
        /// </summary>
        bool isFirstTouch = true;

        public bool allowInteraction = true;

        public LavamaticSceneController sceneController;

        #region IInteractable implementation

        bool isInteractable = true;

        public bool IsInteractable
        {
            get
            {
                return isInteractable;
            }
            set
            {
                isInteractable = value;
            }
        }

        #endregion

        SMLoopSound showerClip;

        float audioSpeed;

        Vector3 headStartingScale;

        void Awake()
        {

            if (autoMaxDistance)
            {
                maxDistance = Vector3.Distance(startPoint.position, showerMover.position);
            }
        }

        void Start()
        {
            sceneController = transform.root.GetComponent<LavamaticSceneController>();
            // The loop starts at once with first target 0; touching sets the targets to 1 and 1.1,
            // and release sets them back to 0 and 1.
            showerClip = SoundManager.PlayLoopSound(sceneController.showerSound, 0, 1, 0.5f, true);

            if (showerClip != null)
            {
                showerClip.SetTargetValues(0, 1f, 0.5f);
            }

            headStartingScale = headSprite.transform.localScale;
        }



        void FixedUpdate()
        {
            if (lineRenderer)
            {
                var position = lastChain.position;
                lineRenderer.SetPosition(0, position);

                var vector2 = showerMover.position;
                vector2.z += 0.1f;
                lineRenderer.SetPosition(1, vector2);
            }

            if (!allowInteraction)
                return;

            // While canUseTool is cleared, this keeps the rain off every physics step, even if a
            // touch started it.
            if (!canUseTool)
            {
                isUsingTool = false;
                rainMaker.animate = false;
            }
        }

        void OnDestroy()
        {
            SoundManager.StopLoopSound(showerClip);
        }

        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
                return;

            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            Gizmos.DrawLine(startPoint.position, mousePosition);
            Gizmos.DrawWireSphere(startPoint.position, maxDistance);
        }

        public void OnTouchBegan()
        {
            // Touches are ignored when no ScenesManager exists or a fade is running; the same
            // guard opens the other touch handlers.
            if (Singleton<ScenesManager>.Instance == null || (Singleton<ScenesManager>.Instance != null && Singleton<ScenesManager>.Instance.IsFading))
                return;

            allowInteraction = sceneController.AllowInteraction(transform.GetCurrentTouchPosition(false));

            if (!allowInteraction)
                return;

            // On the first allowed touch, a 0.5 s tween back to the starting scale replaces the
            // ping-pong pulse on the head.
            if (isFirstTouch && ELLEDEX.Tween.HasTweenOfType(headSprite.gameObject, TweenAction.SCALE))
            {
                ELLEDEX.Tween.CancelTween(headSprite.gameObject, TweenAction.SCALE, null);
                ELLEDEX.Tween.Launch(LeanTween.scale(headSprite.gameObject, headStartingScale, 0.5f).setEaseInOutSine(), null);
                isFirstTouch = false;
            }

            isUsingTool = allowInteraction;
            rainMaker.animate = allowInteraction;

            if (showerClip != null)
            {
                showerClip.SetTargetValues(1, 1.1f, 0.5f);
            }
        }

        public void OnTouchFixedUpdate()
        {
            if (Singleton<ScenesManager>.Instance == null || (Singleton<ScenesManager>.Instance != null && Singleton<ScenesManager>.Instance.IsFading))
                return;

            allowInteraction = sceneController.AllowInteraction(transform.GetCurrentTouchPosition(false));

            if (!allowInteraction)
            {
                rainMaker.animate = false;
                isUsingTool = false;
                return;
            }

            if (!canUseTool)
            {
                isUsingTool = false;
                rainMaker.animate = false;
                return;
            }

            isUsingTool = allowInteraction;
            rainMaker.animate = allowInteraction;

            if (!allowInteraction)
                return;

            Vector3 target = transform.GetCurrentTouchPosition(false);
            target.z = -0.2f;
            Vector3 targetTemp = target;
            // The anchor aims at the touch x at its own height, clamped to the track ends and then
            // halved; with a track of -4..4, a touch at x 6 gives a target x of 2.
            targetTemp.y = startPoint.position.y;

            targetTemp.x = Mathf.Clamp(targetTemp.x, minXBasePos.position.x, maxXBasePos.position.x);
            targetTemp.x /= 2; //due to orientation
            var direction = (targetTemp - startPoint.position).normalized;
            var movement = direction * showerMoveSpeed * Time.deltaTime;
            // Each step moves showerMoveSpeed × deltaTime toward the target through
            // Rigidbody2D.MovePosition.
            startPoint.GetComponent<Rigidbody2D>().MovePosition(startPoint.position + movement);

            // Within reach, the head moves straight toward the touch. Otherwise it moves toward
            // the point maxDistance along the anchor-to-touch direction: with the anchor at (0,0),
            // a reach of 3 and a touch at (0,-5), that point is (0,-3).
            if (Vector3.Distance(target, startPoint.position) <= maxDistance)
            {
                direction = (target - showerMover.position).normalized;
                movement = direction * showerMoveSpeed * Time.deltaTime;
                showerMover.GetComponent<Rigidbody2D>().MovePosition(showerMover.position + movement);
            }
            else
            {
                var direction3dCalc = new Vector2(target.x - startPoint.position.x, target.y - startPoint.position.y).normalized;
                var direction3D = (Vector3)direction3dCalc;
                direction3D.z = 0;

                var clampedPoint = new Vector3(startPoint.position.x + direction3D.x * maxDistance, startPoint.position.y + direction3D.y * maxDistance, -0.2f);

                direction = (clampedPoint - showerMover.position).normalized;
                movement = direction * showerMoveSpeed * Time.deltaTime;
                showerMover.GetComponent<Rigidbody2D>().MovePosition(showerMover.position + movement);
            }

            var diff = target - startPoint.position;
            // 57.29578 converts radians to degrees; adding 90 means a touch straight below the
            // anchor (atan2 = -90) gives rotation 0.
            var rotation = Mathf.Atan2(diff.y, diff.x) * 57.29578f;
            showerMover.rotation = Quaternion.AngleAxis(rotation + 90.0f, Vector3.forward);
        }

        public void OnTouchEnded()
        {
            if (Singleton<ScenesManager>.Instance == null || (Singleton<ScenesManager>.Instance != null && Singleton<ScenesManager>.Instance.IsFading))
                return;

            isUsingTool = false;
            rainMaker.animate = false;

            if (showerClip != null)
            {
                showerClip.SetTargetValues(0, 1f, 0.5f);
            }

            // With the default of 5, releasing while five bubbles remain marks all five for
            // auto-clean, and six leaves every one of them alone.
            if (sceneController.rollCleaner.visibleBubbles.Count <= autoCleanMaxParticles)
            {
                for (int i = 0; i < sceneController.rollCleaner.visibleBubbles.Count; i++)
                {
                    sceneController.rollCleaner.visibleBubbles[i].GetComponent<ShowerBubbleSpawned>().autoClean = true;
                }
            }
        }

        /// <summary>
        /// Starts an endless ping-pong scale pulse on the head, by tweenMultiply over tweenTime;
        /// the first allowed touch cancels it.
        /// </summary>
        public void Tween()
        {
            ELLEDEX.Tween.Launch(LeanTween.scale(headSprite.gameObject, headSprite.transform.localScale * tweenMultiply, tweenTime).setEaseInOutSine().setLoopPingPong(-1));
        }
    }
}
