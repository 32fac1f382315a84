// Stand-in for DOTween's entry points, enums and eases (the DOTween plug-in is not on this machine): real tweens advanced by the stand-in's frames.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub's enum lacks, so code that uses it
    /// does not compile here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd, which this stub's enum lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    /// <summary>
    /// DOTween's Ease also has Flash, InFlash, OutFlash and InOutFlash, and the internal
    /// INTERNAL_Zero and INTERNAL_Custom values; this stub's enum stops at InOutBounce.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public static class DOTween
    {
        // Tweeners start with OutQuad and sequences with Linear, as DOTween's defaults.
        internal const Ease DefaultEase = Ease.OutQuad;

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// This stub takes plain Func and Action where DOTween takes its own DOGetter and DOSetter
        /// delegates, so lambdas work with both but a variable typed as one of DOTween's delegates
        /// does not. It also covers only float, Vector2, Vector3 and Color, where DOTween also
        /// tweens int, double, long, Vector4, Quaternion, Rect, string and more.
        /// </summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, TweenMath.Lerp);

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, TweenMath.Lerp);

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, TweenMath.Lerp);

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, TweenMath.Lerp);

        // Tweens only the alpha; the colour's RGB is read back on every step and kept.
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration) =>
            Tweener.Make(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration, null, TweenMath.Lerp);
    }

    public static class DOVirtual
    {
        // Calls onVirtualUpdate with the tweened value on every step.
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return Tweener.Make(() => value, x => { value = x; onVirtualUpdate?.Invoke(x); }, to, duration, null, TweenMath.Lerp);
        }
    }

    // Unclamped interpolation (eases such as Back and Elastic overshoot) and the ease curves.
    internal static class TweenMath
    {
        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        internal static Color Lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        const double HalfPi = Math.PI / 2, TwoPi = Math.PI * 2;

        // t is the elapsed fraction (0..1); overshoot is Back's overshoot or Elastic's amplitude.
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            double x = t, s = overshoot;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(x * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(x * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
                case Ease.InQuad: return (float)(x * x);
                case Ease.OutQuad: return (float)(-x * (x - 2));
                case Ease.InOutQuad: return (float)(x < 0.5 ? 2 * x * x : -1 + (4 - 2 * x) * x);
                case Ease.InCubic: return (float)(x * x * x);
                case Ease.OutCubic: { double y = x - 1; return (float)(y * y * y + 1); }
                case Ease.InOutCubic: return (float)(x < 0.5 ? 4 * x * x * x : 1 + 4 * Math.Pow(x - 1, 3));
                case Ease.InQuart: return (float)Math.Pow(x, 4);
                case Ease.OutQuart: return (float)(1 - Math.Pow(x - 1, 4));
                case Ease.InOutQuart: return (float)(x < 0.5 ? 8 * Math.Pow(x, 4) : 1 - 8 * Math.Pow(x - 1, 4));
                case Ease.InQuint: return (float)Math.Pow(x, 5);
                case Ease.OutQuint: return (float)(1 + Math.Pow(x - 1, 5));
                case Ease.InOutQuint: return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 + 16 * Math.Pow(x - 1, 5));
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (x - 1));
                case Ease.OutExpo: return (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo: return (float)(x < 0.5 ? 0.5 * Math.Pow(2, 20 * x - 10) : 1 - 0.5 * Math.Pow(2, -20 * x + 10));
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - x * x));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InOutCirc:
                    return (float)(x < 0.5 ? 0.5 * (1 - Math.Sqrt(1 - 4 * x * x)) : 0.5 * (Math.Sqrt(1 - (2 * x - 2) * (2 * x - 2)) + 1));
                case Ease.InElastic: return (float)-Elastic(x - 1, s, 0.3, 1);
                case Ease.OutElastic: return (float)(Elastic(x, s, 0.3, -1) + 1);
                case Ease.InOutElastic:
                    {
                        double y = 2 * x - 1;
                        return (float)(y < 0 ? -0.5 * Elastic(y, s, 0.45, 1) : 0.5 * Elastic(y, s, 0.45, -1) + 1);
                    }
                case Ease.InBack: return (float)(x * x * ((s + 1) * x - s));
                case Ease.OutBack: { double y = x - 1; return (float)(y * y * ((s + 1) * y + s) + 1); }
                case Ease.InOutBack:
                    {
                        double k = s * 1.525, y = 2 * x;
                        if (y < 1) return (float)(0.5 * y * y * ((k + 1) * y - k));
                        y -= 2;
                        return (float)(0.5 * (y * y * ((k + 1) * y + k) + 2));
                    }
                case Ease.InBounce: return 1f - Bounce(1 - x);
                case Ease.OutBounce: return Bounce(x);
                case Ease.InOutBounce: return x < 0.5 ? (1f - Bounce(1 - 2 * x)) * 0.5f : Bounce(2 * x - 1) * 0.5f + 0.5f;
                default: return (float)(-x * (x - 2));
            }
        }

        // Penner's elastic term a·2^(±10y)·sin((y − s)·2π/p); sign −1 decays (Out), +1 grows (In).
        static double Elastic(double y, double amplitude, double period, int sign)
        {
            double a = amplitude, shift;
            if (a < 1) { a = 1; shift = period / 4; }
            else shift = period / TwoPi * Math.Asin(1 / a);
            return a * Math.Pow(2, sign * 10 * y) * Math.Sin((y - shift) * TwoPi / period);
        }

        // Penner's out-bounce, shared with the LeanTween stand-in.
        internal static float Bounce(double x)
        {
            if (x < 1 / 2.75) return (float)(7.5625 * x * x);
            if (x < 2 / 2.75) { x -= 1.5 / 2.75; return (float)(7.5625 * x * x + 0.75); }
            if (x < 2.5 / 2.75) { x -= 2.25 / 2.75; return (float)(7.5625 * x * x + 0.9375); }
            x -= 2.625 / 2.75;
            return (float)(7.5625 * x * x + 0.984375);
        }
    }
}
