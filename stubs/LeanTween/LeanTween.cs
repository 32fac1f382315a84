// Stand-in for LeanTween's static API (the LeanTween plug-in is not on this machine): real tweens advanced by the stand-in's frames.
using System;
using UnityEngine;

public static class LeanTween
{
    // ---- Scale ----
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Push(gameObject.transform, TweenAction.SCALE, to, time, d => d.from = d.trans.localScale, (d, v) => d.trans.localScale = v);

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) =>
        Push(rectTrans, TweenAction.CANVAS_SCALE, to, time, d => d.from = d.trans.localScale, (d, v) => d.trans.localScale = v);

    public static LTDescr scaleX(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.SCALE_X, new Vector3(to, 0f, 0f), time, d => d.from.x = d.trans.localScale.x,
            (d, v) => { Vector3 s = d.trans.localScale; s.x = v.x; d.trans.localScale = s; });

    // ---- Move (world position; RectTransform overloads move the anchored position) ----
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE, to, time, d => d.from = d.trans.position, (d, v) => d.trans.position = v);

    // Keeps the object's z.
    public static LTDescr move(GameObject gameObject, Vector2 to, float time) =>
        move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) =>
        Push(rectTrans, TweenAction.CANVAS_MOVE, to, time, d => d.from = rectTrans.anchoredPosition3D, (d, v) => rectTrans.anchoredPosition3D = v);

    public static LTDescr moveX(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE_X, new Vector3(to, 0f, 0f), time, d => d.from.x = d.trans.position.x,
            (d, v) => { Vector3 p = d.trans.position; p.x = v.x; d.trans.position = p; });

    public static LTDescr moveX(RectTransform rectTrans, float to, float time) =>
        Push(rectTrans, TweenAction.CANVAS_MOVE_X, new Vector3(to, 0f, 0f), time, d => d.from.x = rectTrans.anchoredPosition3D.x,
            (d, v) => { Vector3 p = rectTrans.anchoredPosition3D; p.x = v.x; rectTrans.anchoredPosition3D = p; });

    public static LTDescr moveY(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE_Y, new Vector3(to, 0f, 0f), time, d => d.from.x = d.trans.position.y,
            (d, v) => { Vector3 p = d.trans.position; p.y = v.x; d.trans.position = p; });

    public static LTDescr moveY(RectTransform rectTrans, float to, float time) =>
        Push(rectTrans, TweenAction.CANVAS_MOVE_Y, new Vector3(to, 0f, 0f), time, d => d.from.x = rectTrans.anchoredPosition3D.y,
            (d, v) => { Vector3 p = rectTrans.anchoredPosition3D; p.y = v.x; rectTrans.anchoredPosition3D = p; });

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE_LOCAL, to, time, d => d.from = d.trans.localPosition, (d, v) => d.trans.localPosition = v);

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE_LOCAL_X, new Vector3(to, 0f, 0f), time, d => d.from.x = d.trans.localPosition.x,
            (d, v) => { Vector3 p = d.trans.localPosition; p.x = v.x; d.trans.localPosition = p; });

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.MOVE_LOCAL_Y, new Vector3(to, 0f, 0f), time, d => d.from.x = d.trans.localPosition.y,
            (d, v) => { Vector3 p = d.trans.localPosition; p.y = v.x; d.trans.localPosition = p; });

    // ---- Rotate (euler targets go the nearest way round) ----
    public static LTDescr rotate(RectTransform rectTrans, Vector3 to, float time) =>
        Push(rectTrans, TweenAction.ROTATE, to, time, d =>
        {
            d.from = d.trans.eulerAngles;
            d.to = new Vector3(closestRot(d.from.x, d.to.x), closestRot(d.from.y, d.to.y), closestRot(d.from.z, d.to.z));
        }, (d, v) => d.trans.eulerAngles = v);

    public static LTDescr rotateZ(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.ROTATE_Z, new Vector3(to, 0f, 0f), time, d =>
        {
            d.from.x = d.trans.eulerAngles.z;
            d.to.x = closestRot(d.from.x, d.to.x);
        }, (d, v) => { Vector3 e = d.trans.eulerAngles; e.z = v.x; d.trans.eulerAngles = e; });

    // Turns by add degrees about a world axis through the object's own pivot.
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time) =>
        RotateAround(gameObject.transform, TweenAction.ROTATE_AROUND, axis, add, time);

    public static LTDescr rotateAround(RectTransform rectTrans, Vector3 axis, float add, float time) =>
        RotateAround(rectTrans, TweenAction.CANVAS_ROTATEAROUND, axis, add, time);

    static LTDescr RotateAround(Transform trans, TweenAction type, Vector3 axis, float add, float time)
    {
        LTDescr d = Push(trans, type, new Vector3(add, 0f, 0f), time, t => { t.from = Vector3.zero; t.origRotation = t.trans.rotation; },
            (t, v) => t.trans.rotation = Quaternion.AngleAxis(v.x, t.axis) * t.origRotation);
        d.axis = axis;
        return d;
    }

    // ---- Alpha ----
    // The object's SpriteRenderer, UI graphic or other coloured renderer (else its material's colour), and its children's.
    public static LTDescr alpha(GameObject gameObject, float to, float time) =>
        Push(gameObject.transform, TweenAction.ALPHA, new Vector3(to, 0f, 0f), time, d => d.from.x = LeanTweenRunner.ReadAlpha(d.trans),
            (d, v) => LeanTweenRunner.WriteAlpha(d.trans, v.x));

    public static LTDescr alpha(RectTransform rectTrans, float to, float time) =>
        Push(rectTrans, TweenAction.CANVAS_ALPHA, new Vector3(to, 0f, 0f), time, d => d.from.x = LeanTweenRunner.ReadAlpha(d.trans),
            (d, v) => LeanTweenRunner.WriteAlpha(d.trans, v.x));

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        Push(canvasGroup.transform, TweenAction.CANVASGROUP_ALPHA, new Vector3(to, 0f, 0f), time, d => d.from.x = canvasGroup.alpha,
            (d, v) => canvasGroup.alpha = v.x);

    // ---- Values handed to setOnUpdate ----
    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Value(gameObject.transform, TweenAction.CALLBACK, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time);

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time) =>
        Value(gameObject.transform, TweenAction.VALUE3, new Vector3(from.x, from.y, 0f), new Vector3(to.x, to.y, 0f), time);

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time) =>
        Value(gameObject.transform, TweenAction.VALUE3, from, to, time);

    // Bound to no object, so nothing stops it but its end or a cancel.
    public static LTDescr value(float from, float to, float time) =>
        Value(null, TweenAction.CALLBACK, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time);

    static LTDescr Value(Transform trans, TweenAction type, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Push(trans, type, to, time, null, null);
        d.from = from;
        return d;
    }

    // ---- Cancel ----
    // Stops every running tween of this object, without completion callbacks.
    public static void cancel(GameObject gameObject) => LeanTweenRunner.CancelObject(gameObject);

    public static void cancel(int uniqueId) => cancel(uniqueId, false);

    // callOnComplete: the tween's onComplete fires once, now.
    public static void cancel(int uniqueId, bool callOnComplete) => LeanTweenRunner.Cancel(uniqueId, callOnComplete);

    public static void cancelAll() => LeanTweenRunner.CancelAll();

    // The angle equal to `to` (give or take 360) that is nearest to `from`.
    internal static float closestRot(float from, float to)
    {
        float minus = to - 360f, plus = to + 360f;
        float dTo = Math.Abs(to - from), dMinus = Math.Abs(minus - from), dPlus = Math.Abs(plus - from);
        if (dTo < dMinus && dTo < dPlus) return to;
        return dMinus < dPlus ? minus : plus;
    }

    static LTDescr Push(Transform trans, TweenAction type, Vector3 to, float time, Action<LTDescr> init, Action<LTDescr, Vector3> apply)
    {
        var d = new LTDescr { trans = trans, hasTarget = trans != null, type = type, to = to, time = time, init = init, apply = apply };
        LeanTweenRunner.Add(d);
        return d;
    }
}
