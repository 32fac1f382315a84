// Stand-in for DOTween's tween manager (the DOTween plug-in is not on this machine): steps the live tweens once per stand-in frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    internal static class DOTweenRunner
    {
        static readonly List<TweenBase> tweens = new List<TweenBase>();

        // Shakes draw from their own seeded generator, so they leave UnityEngine.Random's sequence alone.
        internal static System.Random random = new System.Random(7);

        static DOTweenRunner()
        {
            Engine.OnUpdate(Update);
            Engine.OnReset(() => { tweens.Clear(); random = new System.Random(7); });
        }

        internal static void Add(TweenBase t) => tweens.Add(t);

        internal static void Remove(TweenBase t) => tweens.Remove(t);

        // Tweens made during this pass (in a callback) start on the next frame.
        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (TweenBase t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                try
                {
                    // A tween whose target was destroyed stops silently, without callbacks.
                    if (t.TargetDestroyed || !t.Advance(dt)) t.DoKill();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.DoKill();
                }
            }
        }

        // DOKill: the tweens (not nested in a sequence) whose target is this object.
        internal static int KillByTarget(object target, bool complete)
        {
            int count = 0;
            foreach (TweenBase t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null || !ReferenceEquals(t.target, target)) continue;
                if (complete) t.CompleteNow();
                t.DoKill();
                count++;
            }
            return count;
        }
    }
}
