/*
 * Responds to a tap on this object by launching the passive animation of a SpineAnimationBase,
 * taken from the inspector or looked up three levels up the hierarchy.
 */
using UnityEngine;
using ELLEDEX.Interfaces;
using ELLEDEX;

namespace DORVEVO
{
    public class LaunchSecondaryAnimationOnTap : MonoBehaviour,  ELLEDEX.Interfaces.ITouchTapOnObject
    {
        public SpineAnimationBase animator;

        void Start()
        {
         
            if(animator == null)
            {
                // Assumes the animator sits on the great-grandparent, and each parent level must
                // exist. If no animator is found there, the component destroys itself.
                animator = transform.parent.parent.parent.GetComponent<SpineAnimationBase>();
                if (animator == null)
                {
                    Debug.LogError("No SpineAnimationBase found for LaunchSecondaryAnimationOnTap", gameObject);
                    Destroy(this);
               }
            }
        }

        public bool OnTapOnObject(Vector3 worldPos)
        {
            animator.LaunchPasiveAnimation();
            return true;
        }

    }
}
