/*
 * Plays a one-shot Spine UI animation, optionally tinted, and blocks replays for five seconds. The
 * skeleton is hidden at start, shown when the animation plays, and hidden again when the timer
 * allows a new launch.
 */
using Spine.Unity;
using UnityEngine;

namespace DORVEVO
{

    public class TacheUIAnimation : MonoBehaviour
    {
        public SkeletonGraphic skeleton;

        [SpineAnimation(dataField = "skeleton")]
        public string animationName;

        [SerializeField] bool m_animationPlaying = false;

        private void Start()
        {
            skeleton.gameObject.SetActive(false);
        }

        public void PlayTacheAnimation(Color color)
        {
            // A call made while an animation is playing is ignored before the tint is applied, so
            // the running animation keeps its colour.
            if (m_animationPlaying)
                return;

            skeleton.color = color;
            PlayTacheAnimation();
        }

        public void PlayTacheAnimation()
        {
            if (m_animationPlaying)
                return;

            m_animationPlaying = true;

            skeleton.gameObject.SetActive(true);
            skeleton.AnimationState.SetAnimation(0, animationName, false);

            // The five-second wait is fixed and does not depend on the animation's length. Invoke
            // finds the method by its name string.
            Invoke("AllowLaunchAnimation", 5);
        }

        void AllowLaunchAnimation()
        {
            m_animationPlaying = false;
            skeleton.gameObject.SetActive(false);
        }
    }
}
