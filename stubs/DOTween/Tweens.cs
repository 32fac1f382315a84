// Stand-in for DOTween's Tweener and Sequence (the DOTween plug-in is not on this machine): real tweens advanced by the stand-in's frames.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    // What DOTween calls Tween (the base of tweeners and sequences). It is not named Tween here because some game
    // files import DG.Tweening together with a namespace of their own that has a static class Tween, and call it bare.
    public abstract class TweenBase
    {
        internal const float Epsilon = 0.0001f;

        internal float duration, delay, elapsedDelay, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal float overshoot = 1.70158f;
        internal object target;
        internal TweenCallback onComplete;
        internal bool active = true, autoKill = true, delayComplete, startupDone, isComplete;
        internal Sequence sequenceParent;

        internal TweenBase(Ease defaultEase)
        {
            ease = defaultEase;
            DOTweenRunner.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // The target is a UnityEngine.Object that has been destroyed (Unity's null).
        internal bool TargetDestroyed => target is UnityEngine.Object o && UnityEngine.Object.IsNull(o);

        // One frame of a tween that is not inside a sequence. Returns false when it must stop silently.
        internal bool Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon) return true;
                dt = Math.Max(0f, elapsedDelay - delay);
                delayComplete = true;
            }
            elapsed += dt;
            float full = FullDuration;
            bool done = loops >= 0 && elapsed >= full - Epsilon;
            if (done) elapsed = full;
            if (!Goto(elapsed)) return false;
            if (done)
            {
                isComplete = true;
                onComplete?.Invoke();
                if (autoKill) DoKill();
            }
            return true;
        }

        // Renders the tween at time t after its delay (0..FullDuration). Returns false when a target is gone.
        internal bool Goto(float t)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            int loop;
            float local;
            if (duration <= 0f)
            {
                loop = loops < 0 ? 0 : loops - 1;
                local = 0f;
            }
            else if (loops >= 0 && t >= duration * loops - Epsilon)
            {
                loop = loops - 1;
                local = duration;
            }
            else
            {
                loop = (int)(t / duration);
                local = t - loop * duration;
            }
            float fraction = duration <= 0f ? 1f : Math.Clamp(local / duration, 0f, 1f);
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            return Render(loop, backwards ? 1f - fraction : fraction);
        }

        internal abstract void Startup();

        // position: where the tween stands in its current loop (0 start, 1 end), before the ease.
        internal abstract bool Render(int loop, float position);

        internal virtual void DoKill()
        {
            active = false;
            DOTweenRunner.Remove(this);
        }

        // Kill(true): jump to the end (the end of the current loop when looping forever) and complete.
        internal void CompleteNow()
        {
            if (!active || isComplete) return;
            delayComplete = true;
            float end = loops >= 0 ? FullDuration : (duration <= 0f ? 0f : (float)Math.Ceiling(Math.Max(elapsed, Epsilon) / duration) * duration);
            elapsed = end;
            if (!Goto(end)) return;
            isComplete = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : TweenBase
    {
        readonly Action startup;
        readonly Action<int, float> apply;

        // startup captures the start value when the tween starts (after its delay); apply(loop, easedFraction) sets it.
        internal Tweener(Action startup, Action<int, float> apply, float duration, object target, Ease defaultEase = DOTween.DefaultEase)
            : base(defaultEase)
        {
            this.startup = startup;
            this.apply = apply;
            this.duration = duration;
            this.target = target;
        }

        internal static Tweener Make<T>(Func<T> getter, Action<T> setter, T endValue, float duration, object target, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(() => start = getter(), (loop, e) => setter(lerp(start, endValue, e)), duration, target);
        }

        internal override void Startup() => startup?.Invoke();

        internal override bool Render(int loop, float position)
        {
            if (TargetDestroyed) return false;
            apply(loop, TweenMath.Evaluate(ease, position, overshoot));
            return true;
        }
    }

    public sealed class Sequence : TweenBase
    {
        sealed class Item
        {
            internal TweenBase tween;
            internal TweenCallback callback;
            internal float start, end;
            internal bool done;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertTime;
        int cycle = -1;
        bool cycleBackwards;

        internal Sequence() : base(Ease.Linear) { }

        public Sequence Append(TweenBase t) => Insert(duration, t);

        public Sequence Join(TweenBase t) => Insert(lastInsertTime, t);

        // A nested tween's delay moves it later in the sequence; infinite loops count as one.
        public Sequence Insert(float atPosition, TweenBase t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this) return this;
            DOTweenRunner.Remove(t);
            atPosition += t.delay;
            lastInsertTime = atPosition;
            t.sequenceParent = this;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0f;
            t.delayComplete = true;
            if (t.loops < 0) t.loops = 1;
            var item = new Item { tween = t, start = atPosition, end = atPosition + t.duration * t.loops };
            Add(item);
            if (item.end > duration) duration = item.end;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback == null) return this;
            float atPosition = duration;
            lastInsertTime = atPosition;
            Add(new Item { callback = callback, start = atPosition, end = atPosition });
            return this;
        }

        // Items stay ordered by start time (stable), as DOTween plays them.
        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start) i--;
            items.Insert(i, item);
        }

        internal override void Startup() { }

        internal override bool Render(int loop, float position)
        {
            float pos = duration * TweenMath.Evaluate(ease, position, overshoot);
            pos = Math.Clamp(pos, 0f, duration);
            while (cycle < loop)
            {
                if (cycle >= 0 && !RenderTo(cycleBackwards ? 0f : duration)) return false;
                cycle++;
                cycleBackwards = loopType == LoopType.Yoyo && cycle % 2 == 1;
                foreach (Item it in items) it.done = false;
                // A restarting loop first puts every nested tween back to its start, last ones first.
                if (cycle > 0 && !cycleBackwards && !RewindItems()) return false;
            }
            return RenderTo(pos);
        }

        bool RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                TweenBase t = items[i].tween;
                if (t == null || !t.active || !t.startupDone) continue;
                if (t.TargetDestroyed) return false;
                if (t is Sequence s) { if (!s.Rewind()) return false; }
                else if (!t.Goto(0f)) return false;
            }
            return true;
        }

        // Back to the start when an enclosing sequence restarts, so the next pass plays this one again.
        internal bool Rewind()
        {
            if (!RewindItems()) return false;
            cycle = -1;
            foreach (Item it in items) it.done = false;
            return true;
        }

        // Moves the playhead of the current loop to pos, touching only what it reaches, in play order.
        bool RenderTo(float pos)
        {
            if (!cycleBackwards)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Item it = items[i];
                    if (it.done || pos < it.start - Epsilon) continue;
                    if (it.callback != null)
                    {
                        it.done = true;
                        it.callback();
                        if (!active) return true;
                        continue;
                    }
                    TweenBase t = it.tween;
                    if (!t.active) { it.done = true; continue; }
                    if (t.TargetDestroyed) return false;
                    bool reachedEnd = pos >= it.end - Epsilon;
                    if (!t.Goto(reachedEnd ? it.end - it.start : pos - it.start)) return false;
                    if (reachedEnd)
                    {
                        it.done = true;
                        t.onComplete?.Invoke();
                        if (!active) return true;
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item it = items[i];
                    if (it.done || pos > it.end + Epsilon) continue;
                    if (it.callback != null) { it.done = true; continue; }
                    TweenBase t = it.tween;
                    if (!t.active) { it.done = true; continue; }
                    if (t.TargetDestroyed) return false;
                    bool reachedStart = pos <= it.start + Epsilon;
                    if (!t.Goto(reachedStart ? 0f : pos - it.start)) return false;
                    if (reachedStart) it.done = true;
                }
            }
            return true;
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (Item it in items)
                if (it.tween != null) it.tween.DoKill();
        }
    }
}
