/*
 * Pops in every child of this object one after another, then spins each one forever. Each child
 * scales from zero back to its authored scale with a delay that grows by
 * startScaleDelayBetweenClouds per child (0, 0.1, 0.2 s by default). At the same time a linear
 * tween that restarts endlessly adds 360 degrees on z over rotationTweenTime.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;

public class ABCCloudsController : MonoBehaviour {

    private Transform[] children;

    public float startScaleDelayBetweenClouds = 0.1f;

    public float startTweenTime = 0.25f;

    public float rotationTweenTime = 5f;

    private void Start() {
        children = new Transform[transform.childCount];
        float delayIndex = 0f;
        for (int i = 0; i < children.Length; i++) {
            children[i] = transform.GetChild(i);
            Vector3 endScale = children[i].localScale;
            Vector3 eulerAngles = children[i].eulerAngles;
            eulerAngles.z += 360;
            children[i].localScale = Vectors.Zero;
            children[i].DOScale(endScale, startTweenTime).SetEase(Ease.OutBack).SetDelay(delayIndex);
            children[i].DORotate(eulerAngles, rotationTweenTime, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            delayIndex += startScaleDelayBetweenClouds;
        }
    }
}
