/*
 * Animates this object's direct children. Optional intro tweens fly them in from startPosition or
 * grow them from zero, staggered by delayBetweenElements, and a Z rotation loop also starts in
 * Start. The last child's intro tween calls OnFirstTweensFinished, which starts looping scale
 * pulses and vertical bobs; with no intro enabled, Start calls it directly. OnFirstTweensFinished
 * clears children at its end, so when both intro kinds run, only the first completion starts the
 * loops.
 */
using DG.Tweening;
using UnityEngine;

namespace FENROREX
{
    public class ABCStarsController : MonoBehaviour
    {
        [Header("Start Tweens")]
        public bool moveAtStart;
        public bool scaleAtStart;
        [Header("Constant Tweens")]
        public bool moveLocalY;
        public bool rotate;
        public bool scale;

        [Header("Movement parameters")]
        public Vector2 startPosition = Vector2.zero;
        
        public float startTweensTime = .5f;
        public float delayBetweenElements = .1f;
        public float moveTime = 1;
        public float moveYSumTargetvalue = .1f;
        public float rotationTweenTime = 5;
        public float scaleTime = 2;
        /// <summary>
        /// Added to the x and y scale only.
        /// </summary>
        public float scaleSumTargetValue = .25f;

        /// <summary>
        /// Set to null after the loops start, which also keeps a second completion callback from
        /// adding loops again.
        /// </summary>
        private Transform[] children;
        private Vector3[] startPositions;
        private Vector3[] startScales;

        private void Start()
        {
            children = new Transform[transform.childCount];

            if (scaleAtStart)
            {
                startScales = new Vector3[transform.childCount];
            }

            Vector3 vectorDestination = new Vector3();
            
            // Each tween kind has its own stagger counter. With a delay of 0.1, the children start
            // at 0, 0.1, 0.2 and so on.
            float delayIncremmenter = 0;
            float delayScaleIncremmenter = 0;
            float delayRotateIncremmenter = 0;
            
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = transform.GetChild(i);

                if (moveAtStart)
                {
                    // add on complete to last child
                    vectorDestination = children[i].position;
                    // The child's current position is kept as the destination before it jumps to
                    // startPosition.
                    children[i].position = startPosition;
                    if (i < children.Length - 1)
                    {
                        children[i].DOMove(vectorDestination, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayIncremmenter);
                    }
                    else
                    {
                        // Only the last child's tween reports completion; with equal durations and
                        // rising delays, it finishes last.
                        children[i].DOMove(vectorDestination, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayIncremmenter).OnComplete(OnFirstTweensFinished);
                    }
                    delayIncremmenter += delayBetweenElements;
                }

                if (scaleAtStart)
                {
                    // add on complete to last child
                    vectorDestination = children[i].localScale;
                    children[i].localScale = ELLEDEX.Constants.Vectors.Zero;
                    if (i < children.Length - 1)
                    {
                        children[i].DOScale(vectorDestination, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayScaleIncremmenter);
                    }
                    else
                    {
                        children[i].DOScale(vectorDestination, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayScaleIncremmenter).OnComplete(OnFirstTweensFinished);
                    }
                    delayScaleIncremmenter += delayBetweenElements;
                }

                if (rotate)
                {
                    vectorDestination = children[i].eulerAngles;
                    // Adding 360 to z with FastBeyond360 and Restart loops gives one full linear
                    // turn per rotationTweenTime.
                    vectorDestination.z = vectorDestination.z + 360;
                    children[i].DORotate(vectorDestination, rotationTweenTime, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetDelay(delayRotateIncremmenter).SetEase(Ease.Linear);
                    delayRotateIncremmenter += delayBetweenElements;
                }
            }
            
            if (!moveAtStart && !scaleAtStart)
            {
                OnFirstTweensFinished();
            }
        }


        

        void OnFirstTweensFinished()
        {
            if (children == null)
            {
                return;
            }

            Vector3 vectorDestination = new Vector3();

            float delayIncremmenter = 0;
            
            for (int i = 0; i < children.Length; i++)
            {
                if (scale)
                {
                    vectorDestination = children[i].localScale;
                    // Example: localScale (1,1,1) with 0.25 pulses between 1 and 1.25 on x and y,
                    // while z stays at 1.
                    vectorDestination.x = vectorDestination.x + scaleSumTargetValue;
                    vectorDestination.y = vectorDestination.y + scaleSumTargetValue;
                    children[i].DOScale(vectorDestination, scaleTime).SetEase(Ease.InOutSine).SetDelay(delayIncremmenter).SetLoops(-1, LoopType.Yoyo);
                    delayIncremmenter += delayBetweenElements;
                }

                if (moveLocalY)
                {
                    float localPosY = children[i].localPosition.y;
                    localPosY = localPosY + moveYSumTargetvalue;
                    // The bob reuses scaleTime as its duration and has no stagger delay.
                    children[i].DOLocalMoveY(localPosY, scaleTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                }
            }

            children = null;
        }
    }
}
