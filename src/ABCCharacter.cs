/*
 * Moves a character along a chain of spline interpolators while a looping Spine animation plays.
 * Start stores the authored scale and shrinks the object to zero. AnimateCharacter grows it back
 * and starts interpolators[0]; it runs either when called directly or when update is set. Each
 * finished spline calls OnInterpolationFinished, which ends that spline and starts the next one.
 * Near the end of the last spline the character shrinks away, and after the last spline finishes,
 * onFinishedCallback fires.
 */
using DG.Tweening;
using MM.Constants;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

public class ABCCharacter : MonoBehaviour {
    public UnityAction onFinishedCallback;
    public SkeletonAnimation skeletonAnimation;

    [SpineAnimation(dataField = "skeletonAnimation")]
    public string animationName;

    public SplineInterpolator[] interpolators;


    public float speed = 1.0f;
    private float position = 0.0f;
    private int rotIdx = 0;
    public bool update = false;
    private SplineInterpolator m_currentInterpolator;
    public int currentIndex;
    private Vector3 m_startScale;

    // Use this for initialization
    void Start() {
        m_startScale = transform.localScale;
        transform.localScale = Vectors.Zero;
    }

    // Update is called once per frame
    void Update() {
        // update works as a one-shot trigger and is cleared right after use, so setting it starts
        // exactly one run.
        if (update) {
            AnimateCharacter();
            update = false;
        }
    }

    public void AnimateCharacter() {
        skeletonAnimation.AnimationState.SetAnimation(0, animationName, true);
        currentIndex = 0;
        transform.DOScale(m_startScale, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.05f);
        // Expects at least one interpolator, and currentIndex is reset so the chain always starts
        // from the first.
        m_currentInterpolator = interpolators[0];
        bool interpolatorStarted = m_currentInterpolator.StartInterpolation(transform, speed, true, OnInterpolationFinished, eWrapMode.ONCE, OnAlmostEndedCallback);
        // A spline that refuses to start is treated as finished, so the chain moves on instead of
        // stalling.
        if (!interpolatorStarted) {
            OnInterpolationFinished();
        }
    }

    private void OnAlmostEndedCallback() {
        // Only the last spline triggers the shrink; with 3 interpolators that is currentIndex 2.
        if (currentIndex >= interpolators.Length - 1) {
            transform.DOScale(0, 0.5f).SetEase(Ease.InOutSine);
        }
    }

    private void OnInterpolationFinished() {
        if (m_currentInterpolator != null) {
            m_currentInterpolator.EndInterpolation();
        }
        ++currentIndex;
        if (currentIndex > interpolators.Length - 1) {
            if (onFinishedCallback != null) {
                onFinishedCallback();
            }
        } else {
            m_currentInterpolator = interpolators[currentIndex];
            bool interpolatorStarted = m_currentInterpolator.StartInterpolation(transform, speed, true, OnInterpolationFinished, eWrapMode.ONCE, OnAlmostEndedCallback);
            if (!interpolatorStarted) {
                OnInterpolationFinished();
            }
        }
    }

}
