/*
 * Plays a Spine animation when the object is tapped, while allowTouch is on. animationToLaunch
 * runs once on track 0, the idle loop is optionally queued after it, and OnTappedCallback receives
 * this component and the tap position. Start removes the component when no skeleton is assigned.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

public class LaunchAnimationOnTap : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
{
    public Spine.Unity.SkeletonAnimation skeleton;

    public UnityAction<LaunchAnimationOnTap, Vector3> OnTappedCallback;

    [Spine.Unity.SpineAnimation(dataField: "skeleton")]
    public string animationToLaunch;
    [Spine.Unity.SpineAnimation(dataField: "skeleton")]
    public string idleAnimation;

    public bool allowTouch = true;
    public bool resetAfterAnimation = true;

    void Start()
    {
        if (skeleton == null)
        {
            Destroy(this);
        }
    }

    public bool OnTapOnObject(Vector3 worldPos)
    {
        if (allowTouch)
        {
            skeleton.AnimationState.SetAnimation(0, animationToLaunch, false);
            if (resetAfterAnimation)
            {
                // Zero delay starts the looping idle as soon as the launched clip ends.
                skeleton.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
            }

            if (OnTappedCallback != null)
            {
                OnTappedCallback.Invoke(this, worldPos);
            }
        }

        // The tap is reported as handled even when allowTouch blocked it.
        return true;
    }
}
