// Stand-in for DOTween's shortcut extensions on Unity components (the DOTween plug-in is not on this machine): each tween targets its component.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(() => target.position, v => target.position = v, endValue, duration, target, TweenMath.Lerp);

        /// <summary>
        /// DOTween's DOMove, DOLocalMove, DOLocalMoveX/Y, DOAnchorPos, DOAnchorPosX/Y, DOJump and
        /// DOPunchAnchorPos also take an optional snapping flag that rounds values to whole
        /// numbers; these stub methods have none, so a call that passes it does not compile here.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Make(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; },
                endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Make(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; },
                endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(() => target.localScale, v => target.localScale = v, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Tweener.Make(() => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; },
                endValue, duration, target, TweenMath.Lerp);

        // Fast: shortest way to the end angles; FastBeyond360: the full difference from the current angles;
        // LocalAxisAdd: endValue is added on the object's own axes.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion startRotation = Quaternion.identity;
            Vector3 startEuler = Vector3.zero, change = Vector3.zero;
            return new Tweener(() =>
            {
                startRotation = target.rotation;
                startEuler = startRotation.eulerAngles;
                switch (mode)
                {
                    case RotateMode.Fast:
                        change = new Vector3(Shortest(endValue.x - startEuler.x), Shortest(endValue.y - startEuler.y), Shortest(endValue.z - startEuler.z));
                        break;
                    case RotateMode.FastBeyond360: change = endValue - startEuler; break;
                    default: change = endValue; break;
                }
            }, (loop, e) =>
            {
                if (mode == RotateMode.LocalAxisAdd) target.rotation = startRotation * Quaternion.Euler(change * e);
                else target.rotation = Quaternion.Euler(startEuler + change * e);
            }, duration, target);
        }

        static float Shortest(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f) degrees -= 360f;
            else if (degrees < -180f) degrees += 360f;
            return degrees;
        }

        // A sequence: straight (linear) travel to endValue with numJumps arcs of jumpPower on y (OutQuad up and down).
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            if (numJumps < 1) numJumps = 1;
            Vector3 start = Vector3.zero;
            var jump = new Tweener(() => start = target.position, (loop, f) =>
            {
                int legs = numJumps * 2;
                float legPosition = f * legs;
                int leg = Math.Min((int)legPosition, legs - 1);
                float u = legPosition - leg;
                float arc = TweenMath.Evaluate(Ease.OutQuad, leg % 2 == 0 ? u : 1f - u, 0f);
                target.position = new Vector3(
                    TweenMath.Lerp(start.x, endValue.x, f),
                    start.y + jumpPower * arc + (endValue.y - start.y) * TweenMath.Evaluate(Ease.OutQuad, f, 0f),
                    TweenMath.Lerp(start.z, endValue.z, f));
            }, duration, target, Ease.Linear);
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.ease = DOTween.DefaultEase;
            return s.Append(jump);
        }

        // Shakes the local position in the XY plane around where it started, fading out, and ends there.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            // DOTween's DOShakePosition also takes optional snapping and fadeOut arguments; this
            // stub has neither, so its shake always fades out and never snaps.
            Vector3 start = Vector3.zero;
            Vector3[] points = null;
            return new Tweener(() =>
            {
                start = target.localPosition;
                points = ShakePoints(duration, strength, vibrato, randomness, true);
            }, (loop, e) => target.localPosition = start + Sample(points, e), duration, target);
        }

        // Shakes the local rotation on z around where it started, fading out, and ends there.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            // DOTween's DOShakeRotation also takes an optional fadeOut argument; this stub has
            // none, so its shake always fades out.
            Vector3 startEuler = Vector3.zero;
            Vector3[] points = null;
            return new Tweener(() =>
            {
                startEuler = target.localEulerAngles;
                points = ShakePoints(duration, strength, vibrato, randomness, false);
            }, (loop, e) => target.localRotation = Quaternion.Euler(startEuler + Sample(points, e)), duration, target);
        }

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Tweener.Make(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            Tweener.Make(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y),
                endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Tweener.Make(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y),
                endValue, duration, target, TweenMath.Lerp);

        // punch is a displacement: out to start + punch, back and forth with shrinking swings, ending at the start.
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector2 start = Vector2.zero;
            Vector3[] points = null;
            return new Tweener(() =>
            {
                start = target.anchoredPosition;
                int n = Math.Max(2, (int)(vibrato * duration));
                points = new Vector3[n];
                for (int i = 0; i < n - 1; i++)
                {
                    float strength = 1f - i / (float)(n - 1);
                    float side = i % 2 == 0 ? 1f : -Mathf.Clamp01(elasticity);
                    points[i] = new Vector3(punch.x, punch.y, 0f) * (strength * side);
                }
            }, (loop, e) =>
            {
                Vector3 offset = Sample(points, e);
                target.anchoredPosition = new Vector2(start.x + offset.x, start.y + offset.y);
            }, duration, target);
        }

        // ---- Colours and alphas ----
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Make(() => target.alpha, a => target.alpha = a, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweener.Make(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tweener.Make(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            Tweener.Make(() => target.color, c => target.color = c, endValue, duration, target, TweenMath.Lerp);

        public static Tweener DOColor(this Text target, Color endValue, float duration) =>
            Tweener.Make(() => target.color, c => target.color = c, endValue, duration, target, TweenMath.Lerp);

        // ---- Camera ----
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            Tweener.Make(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, target, TweenMath.Lerp);

        // ---- Control ----
        // Kills the tweens started on this component (complete: they jump to their end and fire OnComplete first).
        public static int DOKill(this Component target, bool complete = false) => DOTweenRunner.KillByTarget(target, complete);

        // Offsets to pass through, one per segment of equal length; the last one is zero (back at the start).
        static Vector3[] ShakePoints(float duration, float strength, int vibrato, float randomness, bool planar)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n];
            System.Random random = DOTweenRunner.random;
            float angle = (float)(random.NextDouble() * 360.0);
            for (int i = 0; i < n - 1; i++)
            {
                float magnitude = strength * (1f - i / (float)(n - 1));
                angle += 180f + (float)(random.NextDouble() * 2.0 - 1.0) * randomness;
                float radians = angle * Mathf.Deg2Rad;
                points[i] = planar
                    ? new Vector3((float)Math.Cos(radians) * magnitude, (float)Math.Sin(radians) * magnitude, 0f)
                    : new Vector3(0f, 0f, i % 2 == 0 ? magnitude : -magnitude);
            }
            return points;
        }

        static Vector3 Sample(Vector3[] points, float e)
        {
            float f = Mathf.Clamp01(e) * points.Length;
            int k = Math.Min((int)f, points.Length - 1);
            Vector3 from = k == 0 ? Vector3.zero : points[k - 1];
            return TweenMath.Lerp(from, points[k], f - k);
        }
    }
}
