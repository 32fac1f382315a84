/*
 * Plays the scene's TacheUIAnimation each time the SpineAnimationBase on this object raises
 * onThisSecondaryAnimationStarted. It uses tacheColor when useColor is set. If no animation is
 * assigned it finds one in the scene, and the component destroys itself if either part is missing.
 */
using UnityEngine;

namespace DORVEVO
{
    [RequireComponent(typeof(SpineAnimationBase))]
    public class PlayTacheAnimationOnAnimationStarted : MonoBehaviour
    {
        [SerializeField]
        TacheUIAnimation tacheAnimation;
        SpineAnimationBase spineAnimation;
        [SerializeField]
        Color tacheColor = Color.white;
        [SerializeField]
        bool useColor;
        void Start()
        {
            if (tacheAnimation == null)
            {
                // FindObjectOfType returns any active instance, so the assigned field wins when
                // set.
                tacheAnimation = FindObjectOfType<TacheUIAnimation>();
            }

            spineAnimation = GetComponent<SpineAnimationBase>();

            if (spineAnimation == null || tacheAnimation == null)
            {
                Destroy(this);
                return;
            }

            spineAnimation.onThisSecondaryAnimationStarted += PlayTacheAnimation;
        }

        /// <summary>
        /// The event's position argument is ignored.
        /// </summary>
        void PlayTacheAnimation(Vector3 position)
        {
            if (tacheAnimation)
            {
                if (useColor)
                {
                    tacheAnimation.PlayTacheAnimation(tacheColor);
                }
                else
                {
                    tacheAnimation.PlayTacheAnimation();
                }
            }
        }
    }
}
