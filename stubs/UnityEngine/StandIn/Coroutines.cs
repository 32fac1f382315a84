// Stand-in engine internals: runs coroutines frame by frame as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Reset() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, Root = routine };
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in owner.coroutines.ToArray())
                if (which(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
            running.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); ResumeWaiters(co); return; }
                    continue;
                }
                object current = top.Current;
                co.yieldFrame = Time.frameCount;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                if (current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        // As in Unity, a coroutine waiting on another one goes on as soon as that one ends.
        static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine waiter in running.ToArray())
                if (waiter.waitingOn == finished && !waiter.done) Advance(waiter);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime - 1e-5f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            // Any other yield value resumes in the next frame's update pass; Unity resumes a
            // WaitForFixedUpdate after the fixed step instead.
            return Time.frameCount > co.yieldFrame;
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }
    }

    internal static class Invokes
    {
        class Pending { public MonoBehaviour owner; public string method; public float time; public float repeat; }
        static readonly List<Pending> pending = new List<Pending>();

        internal static void Reset() => pending.Clear();
        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
            => pending.Add(new Pending { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        internal static void Cancel(MonoBehaviour owner, string method)
            => pending.RemoveAll(p => p.owner == (object)owner && (method == null || p.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => pending.Exists(p => p.owner == (object)owner && (method == null || p.method == method));

        internal static void Run()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (!pending.Contains(p) || Time.time < p.time - 1e-5f) continue;
                if (p.owner.destroyed) { pending.Remove(p); continue; }
                if (p.repeat > 0f) p.time += p.repeat; else pending.Remove(p);
                Lifecycle.Call(p.owner, p.method);
            }
        }
    }
}
