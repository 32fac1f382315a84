// Stand-in engine: the part of Unity's player loop this project needs, stepped by the host and the tests (not part of Unity's API).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static bool Echo;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        internal static event Action FixedHooks, UpdateHooks, LateHooks, ResetHooks;
        internal static void OnFixed(Action a) => FixedHooks += a;
        internal static void OnUpdate(Action a) => UpdateHooks += a;
        internal static void OnLate(Action a) => LateHooks += a;
        internal static void OnReset(Action a) => ResetHooks += a;

        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static float fixedAccumulator;

        // Destroys everything and clears every registry, so a test or a run starts from nothing.
        public static void Reset(string persistentFolder)
        {
            foreach (Component c in Lifecycle.all) c.destroyed = true;
            foreach (GameObject go in Scenes.AllSceneObjects()) go.destroyed = true;
            Lifecycle.Reset(); Coroutines.Reset(); Invokes.Reset(); Scenes.Reset();
            SceneManager.ResetEvents();
            destroyQueue.Clear(); fixedAccumulator = 0f;
            Log.Clear(); Errors.Clear();
            Time.Reset(); Screen.Reset(); Input.Reset();
            Application.Reset(persistentFolder);
            PlayerPrefs.Load();
            ResetHooks?.Invoke();
        }

        public static void RegisterScene(string name, Action build)
        {
            Scenes.builders[name] = build;
            if (!Scenes.buildOrder.Contains(name)) Scenes.buildOrder.Add(name);
        }

        // Loads the first scene at once, as the player opens it.
        public static void StartScene(string name) => Scenes.LoadNow(name, LoadSceneMode.Single);

        // Builds a prefab: an object and its children that are never woken and that Instantiate copies.
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            Scenes.assetDepth++;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { Scenes.assetDepth--; }
        }

        // Sets a field by name, [SerializeField] private fields included, as a scene file would.
        public static T Set<T>(T target, string field, object value)
        {
            FindField(target.GetType(), field).SetValue(target, value);
            return target;
        }
        public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);
        static FieldInfo FindField(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, field);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-4f) Frame();
        }
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        static void Frame()
        {
            // Each frame advances time by FrameTime, however long the frame takes to run, whereas
            // Unity's player measures the real time that has passed.
            Time.Advance(FrameTime);
            Scenes.ProcessPending();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Lifecycle.Broadcast("FixedUpdate");
                RunHooks(FixedHooks);
            }
            Input.BeginFrame();
            Lifecycle.StartAndUpdate();
            Coroutines.Run(false);
            Invokes.Run();
            RunHooks(UpdateHooks);
            Lifecycle.Broadcast("LateUpdate");
            RunHooks(LateHooks);
            Coroutines.Run(true);
            RunDestroyQueue();
        }

        // A plug-in's frame work calls into game code; an exception there is logged, as Unity does, and the frame goes on.
        static void RunHooks(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action hook in hooks.GetInvocationList())
            {
                try { hook(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            obj.destroyScheduled = true;
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            foreach (var (obj, time) in destroyQueue.ToArray())
            {
                if (time > Time.time + 1e-5f) continue;
                destroyQueue.Remove((obj, time));
                if (!Object.IsNull(obj)) obj.DestroyNow();
            }
        }

        internal static void Print(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }
    }
}
