// Stand-in for Unity: the scene, the life cycle of scripts and the frame loop (the engine's part, run by the example and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt = -1;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class EngineLoop
    {
        internal class Invocation
        {
            internal MonoBehaviour target;
            internal string method;
            internal double at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int suspended;
        internal static string sceneName = "", pendingScene;

        // One frame: Starts due, FixedUpdate and physics, Update, coroutines and Invokes, LateUpdate, destroys, a pending scene load.
        public static void Frame()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !IsLive(b)) continue;
                b.started = true;
                Call(b, "Start");
            }
            Send("FixedUpdate");
            foreach (Rigidbody body in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToArray())
                body.Step(Time.fixedDeltaTime);
            Send("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.resumeAt >= 0 ? Time.now >= co.resumeAt - 1e-6 : co.frame < Time.frameCount) Step(co);
            }
            foreach (Invocation inv in invokes.Where(i => Time.now >= i.at - 1e-6).ToArray())
            {
                invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method);
            }
            Send("LateUpdate");
            foreach (var d in destroys.Where(d => Time.now >= d.at - 1e-6).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
            if (pendingScene != null) LoadPendingScene();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Frame();
        }

        static MonoBehaviour[] Live() => objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(IsLive).ToArray();
        static bool IsLive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started && IsLive(b)) Call(b, message);
        }

        // Awake and OnEnable when a script's object becomes active, OnDisable when it stops being live; coroutines stop with the object.
        internal static void Refresh(GameObject go)
        {
            if (suspended > 0 || !go.inScene || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                bool live = active && b.enabled && !b.destroyed;
                if (live && !b.onEnabled)
                {
                    b.onEnabled = true;
                    Call(b, "OnEnable");
                }
                else if (!live && b.onEnabled)
                {
                    b.onEnabled = false;
                    Call(b, "OnDisable");
                }
                if (!active) StopCoroutines(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // WaitForSeconds waits that long in game time; any other value waits one frame.
        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.owner && co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.now + w.seconds : -1;
            co.frame = Time.frameCount;
        }

        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)b).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return methods[(type, name, parameters)] = m;
        }

        internal static void Call(Component target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m != null) Call(target, m, null);
        }

        internal static void Call(Component target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        static void Report(Exception e) => Console.Error.WriteLine(e);

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.now + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) StopCoroutines(b);
            }
            foreach (Transform child in go.transform.children) Kill(child.gameObject);
        }

        // The scene is cleared and the builder that the example registered builds the new one; scripts wake once it is built.
        static void LoadPendingScene()
        {
            foreach (GameObject go in objects.ToArray()) Kill(go);
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            sceneName = pendingScene;
            pendingScene = null;
            suspended++;
            try
            {
                SceneManager.builders[sceneName]();
            }
            finally
            {
                suspended--;
            }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray()) Refresh(go);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly System.Collections.Generic.Dictionary<string, System.Action> builders = new System.Collections.Generic.Dictionary<string, System.Action>();

        // Stand-in only: what a Unity scene file would hold, built in code.
        public static void AddBuilder(string name, System.Action build) => builders[name] = build;
        public static void LoadScene(string sceneName) => EngineLoop.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.sceneName };
    }
}
