/*
 * Drives a sprite button that pulses while idle and shows a pressed sprite on touch. Releasing on
 * the button lifts the car through SecondMenuCarSelector and slides the placer to x 125. Start
 * finds the selector and placer and leaves the button non-interactive, so touches are ignored
 * until IsInteractable is set from outside. Tween and CancelTween start and stop the pulse.
 */
using System.Collections;
using CR.Interfaces;
using UnityEngine;

namespace CR
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class SecondMenuButton : MonoBehaviour, IInteractable
    {
        public Sprite buttonActive, buttonPressed;

        [HideInInspector] public SpriteRenderer buttonRenderer;

        private bool m_isInteractable;
        public bool IsInteractable
        {
            get { return m_isInteractable; }
            set { m_isInteractable = value; }
        }

        public Vector3 startingScale;
        public PlaceObjectInScreenSpaceCR placer;

        private LTDescr scaleTween;
        private SecondMenuCarSelector menuControl;

        public float scaleBeepMultiplier = 1.1f;

        private void Start()
        {
            buttonRenderer = GetComponent<SpriteRenderer>();
            IsInteractable = false;
            startingScale = transform.localScale;
            menuControl = GetComponentInParent<SecondMenuCarSelector>();
            if(menuControl == null )
            {
                menuControl = FindObjectOfType<SecondMenuCarSelector>();
            }
            if(placer == null)
            {
                placer = GetComponentInParent<PlaceObjectInScreenSpaceCR>();
            }
        }

        /// <summary>
        /// Ping-pongs forever between startingScale and 1.1 times it, taking 0.5 seconds each way.
        /// </summary>
        public void Tween()
        {
            scaleTween = LeanTween.scale(gameObject, startingScale * scaleBeepMultiplier,
                0.5f).setEaseInOutSine().setLoopPingPong(-1);
        }

        /// <summary>
        /// Does nothing when no pulse is stored. Otherwise it cancels the pulse and, 0.05 seconds
        /// later, eases the scale back to startingScale over 0.1 seconds.
        /// </summary>
        public void CancelTween()
        {
            if (scaleTween != null)
            {
                LeanTween.cancel(scaleTween.id);
                scaleTween = null;

                StartCoroutine(CancelTheTween(.05f));
            }
        }

        IEnumerator CancelTheTween(float time)
        {
            yield return new WaitForSeconds(time);
            LeanTween.scale(gameObject, startingScale, .1f);

            yield return null;
        }

        public void OnTouchBegan()
        {
            if (!IsInteractable) return;

            // The pulse is cancelled but the reference is kept, so a later CancelTween still runs
            // its restore step.
            if (scaleTween != null)
                LeanTween.cancel(scaleTween.id);

            transform.localScale = startingScale;

            buttonRenderer.sprite = buttonPressed;
        }

        public void OnTouchEnded()
        {
            if (!IsInteractable) return;

            Collider2D colSwipeProtectionLayer = Physics2D.OverlapPoint(CCTouchInfo.GetCurrentTouchPosition(transform, false));

            // Activation needs the collider under the current touch position to match the one in
            // the touch info. Otherwise the release counts as cancelled and the pulse resumes.
            if (colSwipeProtectionLayer == CCTouchInfo.GetCurrentTouchInfo(transform).touchCol)
            {
                Debug.Log("button activated");

                menuControl.LiftCarl();
                buttonRenderer.sprite = buttonPressed;

                float currentX = placer.GetXPosition();
                // Slides the placer from its current x to 125 over 2 seconds, after a 0.7 second
                // delay.
                LeanTween.value(placer.gameObject, currentX, 125f, 2f).setOnUpdate((float val) =>
                {
                    placer.SetXPosition(val);
                }).setEaseOutSine().setDelay(.7f);
            }
            else
            {
                Tween();
                buttonRenderer.sprite = buttonActive;
            }
        }

        public void OnTouchFixedUpdate()
        {
        }
    }
}
