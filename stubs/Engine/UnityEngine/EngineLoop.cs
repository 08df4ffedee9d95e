// Stand-in for Unity's player loop (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        internal static float Now => (float)clock.Elapsed.TotalSeconds;

        // Stand-ins with state of their own (scenes) clear it here.
        internal static event Action onReset;
        // Stand-ins that finish work on a later frame (scene loads) do it here.
        internal static event Action onFrame;

        // One frame: Time, Awake/Start, Update, coroutines, due Invokes.
        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (Time.frameCount > 0) Time.deltaTime = (float)(now - lastFrame);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            onFrame?.Invoke();
            Coroutine[] waiting = routines.ToArray(); // ones started this frame resume next frame

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.awoken) Awake(mb);
                if (!mb.enabled) continue;
                if (!mb.started)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) Start(mb, e);
                }
                if (!mb.destroyed) Call(mb, "Update");
            }
            behaviours.RemoveAll(b => b.destroyed);

            foreach (Coroutine c in waiting)
                if (!c.owner.destroyed) c.Step();
            routines.RemoveAll(c => c.done || c.owner.destroyed);

            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time) continue;
                invokes.Remove(inv);
                if (!inv.mb.destroyed) Call(inv.mb, inv.name);
            }
        }

        // Destroys every object and clears coroutines, Invokes and Time.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            onReset?.Invoke();
        }

        // Runs frames (~5 ms apart) until cond holds or maxSeconds pass; returns cond().
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + maxSeconds;
            while (!cond())
            {
                if (clock.Elapsed.TotalSeconds > end) return cond();
                RunFrame();
                Thread.Sleep(5);
            }
            return true;
        }

        // Awake comes when the behaviour is added to an active GameObject, else when it first runs active.
        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = mb };
            c.stack.Push(routine);
            c.Step();
            if (!c.done) routines.Add(c);
            return c;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time) => invokes.Add((mb, name, Time.time + time));

        // Calls a parameterless method of any access found on the type or its bases; logs exceptions.
        static object Call(MonoBehaviour mb, string name)
        {
            for (Type t = mb.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { return m.Invoke(mb, null); }
                catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
                return null;
            }
            return null;
        }
    }
}
