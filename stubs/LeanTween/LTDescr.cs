// Stand-in for LeanTween's LTDescr, LeanTweenType and TweenAction (the LeanTween plug-in is not on this machine): real tweens advanced by the stand-in's frames.
using System;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear,
    easeInSine, easeOutSine, easeInOutSine,
    easeInQuart, easeInExpo, easeOutExpo, easeInCirc,
    easeInBack, easeOutBack, easeInElastic, easeOutElastic,
    easeOutBounce, easeInOutBounce, easeSpring,
    once, pingPong
}

public enum TweenAction
{
    MOVE_X, MOVE_Y, MOVE_LOCAL_X, MOVE_LOCAL_Y, MOVE_LOCAL, MOVE,
    SCALE, SCALE_X, SCALE_Z,
    ROTATE, ROTATE_Z, ROTATE_AROUND,
    ALPHA, CANVAS_ALPHA, CANVASGROUP_ALPHA,
    CANVAS_MOVE, CANVAS_MOVE_X, CANVAS_MOVE_Y, CANVAS_SCALE, CANVAS_ROTATEAROUND,
    CALLBACK, VALUE3
}

public class LTDescrOptional
{
    public Action onComplete;
}

public class LTDescr
{
    // toggle false: the tween is held (not stepped) until switched back on.
    public bool toggle = true;
    public Transform trans;
    public TweenAction type;
    public LTDescrOptional _optional = new LTDescrOptional();

    public int uniqueId => idValue;
    public int id => idValue;

    internal int idValue;
    internal bool alive = true, hasTarget, hasInitialized;
    internal float time, passed, delay, direction = 1f;
    internal int loopCount;
    internal LeanTweenType loopType = LeanTweenType.once;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal Vector3 from, to;
    internal Action<LTDescr> init;
    internal Action<LTDescr, Vector3> apply;
    internal Action onStart;
    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal Action<Vector3> onUpdateVector3;
    internal Quaternion origRotation;
    internal Vector3 axis;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    public LTDescr setEase(LeanTweenType easeType) { this.easeType = easeType; return this; }
    public LTDescr setEaseLinear() => setEase(LeanTweenType.linear);
    public LTDescr setEaseInSine() => setEase(LeanTweenType.easeInSine);
    public LTDescr setEaseOutSine() => setEase(LeanTweenType.easeOutSine);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setEaseInQuart() => setEase(LeanTweenType.easeInQuart);
    public LTDescr setEaseInExpo() => setEase(LeanTweenType.easeInExpo);
    public LTDescr setEaseOutExpo() => setEase(LeanTweenType.easeOutExpo);
    public LTDescr setEaseInCirc() => setEase(LeanTweenType.easeInCirc);
    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseInElastic() => setEase(LeanTweenType.easeInElastic);
    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);
    public LTDescr setEaseOutBounce() => setEase(LeanTweenType.easeOutBounce);
    public LTDescr setEaseInOutBounce() => setEase(LeanTweenType.easeInOutBounce);
    public LTDescr setEaseSpring() => setEase(LeanTweenType.easeSpring);

    // loops: times there and back (-1 forever). As in LeanTween, 0 also never ends.
    public LTDescr setLoopPingPong(int loops)
    {
        loopType = LeanTweenType.pingPong;
        loopCount = loops == -1 ? loops : loops * 2;
        return this;
    }

    // Replaces the completion callback (fired once, when the last loop ends or on cancel(id, true)).
    public LTDescr setOnComplete(Action onComplete) { _optional.onComplete = onComplete; return this; }

    // Fired when the tween starts, after its delay.
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }

    // Called on every step with the tweened value.
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    /// <summary>
    /// onUpdateParam is ignored in this stub, here and in the Vector3 overload below, whereas
    /// LeanTween keeps a non-null onUpdateParam on the tween for its parameterised update
    /// callbacks.
    /// </summary>
    public LTDescr setOnUpdate(Action<Vector2> onUpdate, object onUpdateParam = null) { onUpdateVector2 = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam = null) { onUpdateVector3 = onUpdate; return this; }

    internal bool TargetGone => hasTarget && UnityEngine.Object.IsNull(trans);

    // One frame. Returns true when the tween has finished all its loops.
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }
        if (!hasInitialized)
        {
            hasInitialized = true;
            onStart?.Invoke();
            init?.Invoke(this);
        }
        passed = Mathf.Clamp(passed + dt * direction, 0f, time);
        if (direction > 0f && passed >= time - 0.00001f) passed = time;
        float ratio = time > 0f ? passed / time : 1f;
        float e = LeanTweenRunner.Ease(easeType, ratio);
        Vector3 value = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
        apply?.Invoke(this, value);
        onUpdateFloat?.Invoke(value.x);
        onUpdateVector2?.Invoke(new Vector2(value.x, value.y));
        onUpdateVector3?.Invoke(value);
        bool legDone = direction > 0f ? passed >= time : passed <= 0f;
        if (!legDone) return false;
        loopCount--;
        if (loopType == LeanTweenType.pingPong) direction = -direction;
        return loopCount == 0 || loopType == LeanTweenType.once;
    }
}
