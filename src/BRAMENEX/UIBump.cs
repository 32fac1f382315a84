/*
 * Pulses a RectTransform's scale between one and targetScale forever using a LeanTween ping-pong.
 * It is started and stopped by StartTween and EndTween, or by the startTween and stopTween flags,
 * which Update consumes and clears.
 */
using UnityEngine;
using ELLEDEX;

namespace BRAMENEX
{
public class UIBump : MonoBehaviour 
{
    public bool stopTween;
    public bool startTween;

    private int id;
    public float bumpTime = 1f;
    public Vector3 targetScale = Vector3.one;

    void Update()
    {
        if (startTween)
        {
            StartTween();
            startTween = false;
        }

        if (stopTween)
        {
            EndTween();
            stopTween = false;
        }
    }

    public void StartTween()
    {
        GetComponent<RectTransform>().localScale = Constants.Vectors.One;
        id = Tween.Launch(LeanTween.scale(GetComponent<RectTransform>(), targetScale, bumpTime).setEaseInOutSine().setLoopPingPong(-1).setDelay(.051f), null).id;
        startTween = false;
    }

    public void EndTween()
    {
        // An id of 0 marks that no tween is running, so cancel is skipped.
        if (id != 0)
        {
            LeanTween.cancel(id);
        }
        GetComponent<RectTransform>().localScale = Constants.Vectors.One;
        id = 0;
    }
}
}
