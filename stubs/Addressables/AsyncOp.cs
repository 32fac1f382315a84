// Stand-in for Addressables' operation objects (the package is not on this machine): an operation finished by the stand-in's frames, firing Completed once.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement;
using UnityEngine.StandIn;

namespace UnityEngine.AddressableAssets
{
    internal sealed class AsyncOp<T> : IAsyncOperation<T>
    {
        readonly List<(Delegate handler, Action call)> handlers = new List<(Delegate, Action)>();
        internal readonly object key;
        internal bool released;

        internal AsyncOp(object key) { this.key = key; }

        public AsyncOperationStatus Status { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;
        public float PercentComplete => IsDone ? 1f : 0f;
        public T Result { get; private set; }
        public Exception OperationException { get; private set; }

        public event Action<IAsyncOperation<T>> Completed
        {
            add { if (value != null) Add(value, () => value(this)); }
            remove { Remove(value); }
        }
        event Action<IAsyncOperation> IAsyncOperation.Completed
        {
            add { if (value != null) Add(value, () => value(this)); }
            remove { Remove(value); }
        }

        // As in Unity, a handler added after completion is called at once.
        void Add(Delegate handler, Action call)
        {
            if (IsDone) Invoke(call);
            else handlers.Add((handler, call));
        }
        void Remove(Delegate handler)
        {
            int i = handlers.FindLastIndex(h => Equals(h.handler, handler));
            if (i >= 0) handlers.RemoveAt(i);
        }

        internal void Succeed(T result) => Finish(AsyncOperationStatus.Succeeded, result, null);
        internal void Fail(Exception error) => Finish(AsyncOperationStatus.Failed, default, error);

        void Finish(AsyncOperationStatus status, T result, Exception error)
        {
            if (IsDone) return;
            Result = result;
            OperationException = error;
            Status = status;
            var calls = handlers.ToArray();
            handlers.Clear();
            if (released) return; // a released operation tells nobody of its end
            foreach (var h in calls) Invoke(h.call);
        }

        // A throwing handler is logged, as Unity's resource manager does, and the others still run.
        static void Invoke(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public void Release() => released = true;

        public object Current => null;
        public bool MoveNext() => !IsDone;
        public void Reset() { }
        public override string ToString() => "AsyncOp<" + typeof(T).Name + ">(" + key + ", " + Status + ")";
    }

    // Runs an operation's work on the frame after it was asked for, after Update and coroutines.
    internal static class OpRunner
    {
        static readonly List<(int frame, Action work)> pending = new List<(int, Action)>();

        static OpRunner()
        {
            Engine.OnUpdate(Tick);
            Engine.OnReset(() => pending.Clear());
        }

        internal static void Later(Action work) => pending.Add((Time.frameCount, work));

        static void Tick()
        {
            int now = Time.frameCount;
            var due = pending.FindAll(p => p.frame < now);
            pending.RemoveAll(p => p.frame < now);
            foreach (var p in due)
            {
                try { p.work(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
