// Stand-in for LeanTween's update loop (the LeanTween plug-in is not on this machine): steps the live tweens once per stand-in frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

internal static class LeanTweenRunner
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static readonly Dictionary<int, LTDescr> byId = new Dictionary<int, LTDescr>();
    static int lastId;   // never reused, so an old id cannot cancel a newer tween

    static LeanTweenRunner()
    {
        Engine.OnUpdate(Update);
        Engine.OnReset(() => { tweens.Clear(); byId.Clear(); });
    }

    internal static void Add(LTDescr d)
    {
        d.idValue = ++lastId;
        tweens.Add(d);
        byId[d.idValue] = d;
    }

    static void Remove(LTDescr d)
    {
        d.alive = false;
        tweens.Remove(d);
        byId.Remove(d.idValue);
    }

    // Tweens made during this pass (in a callback) start on the next frame. A tween whose object was
    // destroyed stops silently; a finished one is removed first, then its onComplete fires.
    static void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.alive || !d.toggle) continue;
            try
            {
                if (d.TargetGone) { Remove(d); continue; }
                if (!d.Step(dt)) continue;
                Remove(d);
                if (!d.TargetGone) d._optional.onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Remove(d);
            }
        }
    }

    internal static void Cancel(int id, bool callOnComplete)
    {
        if (!byId.TryGetValue(id, out LTDescr d)) return;
        Remove(d);
        if (callOnComplete) d._optional.onComplete?.Invoke();
    }

    internal static void CancelObject(GameObject gameObject)
    {
        Transform trans = gameObject.transform;
        foreach (LTDescr d in tweens.ToArray())
            if (d.toggle && d.trans == trans) Remove(d);
    }

    internal static void CancelAll()
    {
        foreach (LTDescr d in tweens) d.alive = false;
        tweens.Clear();
        byId.Clear();
    }

    // ---- Eases (ratio 0..1 → eased 0..1; Back, Elastic and Spring overshoot) ----
    internal static float Ease(LeanTweenType type, float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        double x = t;
        const double s = 1.70158;
        switch (type)
        {
            case LeanTweenType.easeInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
            case LeanTweenType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
            case LeanTweenType.easeInQuart: return (float)Math.Pow(x, 4);
            case LeanTweenType.easeInExpo: return (float)Math.Pow(2, 10 * (x - 1));
            case LeanTweenType.easeOutExpo: return (float)(1 - Math.Pow(2, -10 * x));
            case LeanTweenType.easeInCirc: return (float)(1 - Math.Sqrt(1 - x * x));
            case LeanTweenType.easeInBack: return (float)(x * x * ((s + 1) * x - s));
            case LeanTweenType.easeOutBack: { double y = x - 1; return (float)(y * y * ((s + 1) * y + s) + 1); }
            // Penner's elastic with amplitude 1 and period 0.3.
            case LeanTweenType.easeInElastic:
                { double y = x - 1; return (float)-(Math.Pow(2, 10 * y) * Math.Sin((y - 0.075) * 2 * Math.PI / 0.3)); }
            case LeanTweenType.easeOutElastic:
                return (float)(Math.Pow(2, -10 * x) * Math.Sin((x - 0.075) * 2 * Math.PI / 0.3) + 1);
            case LeanTweenType.easeOutBounce: return Bounce(x);
            case LeanTweenType.easeInOutBounce: return x < 0.5 ? (1f - Bounce(1 - 2 * x)) * 0.5f : Bounce(2 * x - 1) * 0.5f + 0.5f;
            // Overshoots, swings back and settles.
            case LeanTweenType.easeSpring:
                return (float)((Math.Sin(x * Math.PI * (0.2 + 2.5 * x * x * x)) * Math.Pow(1 - x, 2.2) + x) * (1 + 1.2 * (1 - x)));
            default: return t;
        }
    }

    static float Bounce(double x) => DG.Tweening.TweenMath.Bounce(x);

    // ---- Alpha on whatever draws the object ----
    // A stand-in component (not a game script) with a Color `color` property is tinted directly;
    // otherwise one with a `material` whose `color` is tinted.
    static readonly Dictionary<Type, (PropertyInfo color, PropertyInfo material)> colorProps =
        new Dictionary<Type, (PropertyInfo, PropertyInfo)>();

    static (PropertyInfo color, PropertyInfo material) PropsOf(Type type)
    {
        if (colorProps.TryGetValue(type, out var found)) return found;
        (PropertyInfo, PropertyInfo) result = (null, null);
        if (type.Assembly == typeof(LeanTweenRunner).Assembly && !typeof(Transform).IsAssignableFrom(type))
        {
            PropertyInfo color = ColorProperty(type);
            PropertyInfo material = null;
            if (color == null)
                try { material = type.GetProperty("material", BindingFlags.Public | BindingFlags.Instance); }
                catch (AmbiguousMatchException) { }
            result = (color, material != null && material.CanRead ? material : null);
        }
        colorProps[type] = result;
        return result;
    }

    // The most derived public `color` of type Color that can be read and written.
    static PropertyInfo ColorProperty(Type type)
    {
        PropertyInfo best = null;
        foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (p.Name != "color" || p.PropertyType != typeof(Color) || !p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
            if (best == null || best.DeclaringType.IsAssignableFrom(p.DeclaringType)) best = p;
        }
        return best;
    }

    static bool TryAlpha(Component c, out float a)
    {
        a = 1f;
        var (color, material) = PropsOf(c.GetType());
        if (color != null) { a = ((Color)color.GetValue(c)).a; return true; }
        object m = material?.GetValue(c);
        PropertyInfo mc = m == null ? null : ColorProperty(m.GetType());
        if (mc == null) return false;
        a = ((Color)mc.GetValue(m)).a;
        return true;
    }

    static void SetAlpha(Component c, float a)
    {
        var (color, material) = PropsOf(c.GetType());
        if (color != null)
        {
            Color col = (Color)color.GetValue(c);
            col.a = a;
            color.SetValue(c, col);
            return;
        }
        object m = material?.GetValue(c);
        PropertyInfo mc = m == null ? null : ColorProperty(m.GetType());
        if (mc == null) return;
        Color mcol = (Color)mc.GetValue(m);
        mcol.a = a;
        mc.SetValue(m, mcol);
    }

    // The first tinted thing on the object, else on its children; 1 when there is none.
    internal static float ReadAlpha(Transform trans)
    {
        foreach (Component c in trans.GetComponents<Component>())
            if (TryAlpha(c, out float a)) return a;
        foreach (Component c in trans.GetComponentsInChildren<Component>(true))
            if (TryAlpha(c, out float a)) return a;
        return 1f;
    }

    internal static void WriteAlpha(Transform trans, float a)
    {
        foreach (Component c in trans.GetComponentsInChildren<Component>(true)) SetAlpha(c, a);
    }
}
