// Stand-in for Unity's player loop and its small services (coroutines, Time, Input, Debug,
// Application): EngineHost is the host's side that runs the frames on game time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Pending
        {
            public Object target;
            public MethodInfo method;
            public float due;
        }

        public static float FrameTime = 0.02f;
        public static string PersistentDataPath = "";
        public static string DataPath = "";
        public static string ResourcesPath = "";
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested;
        public static Action<string> LogSink = Console.WriteLine;
        public static event Action LateFrame;
        public static event Action Resetting;

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        private static List<Pending> destroys = new List<Pending>();
        private static ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        private static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static int background;

        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        public static void PressKey(KeyCode key) { nextKeys.Add(key); }
        public static void RunOnMainThread(Action action) { mainThread.Enqueue(action); }
        public static void BeginBackground() { Interlocked.Increment(ref background); }
        public static void EndBackground() { Interlocked.Decrement(ref background); }

        /// <summary>One frame: Start and Update, coroutines, invokes, tweens, then the destroys that are due.</summary>
        public static void Frame()
        {
            // Downloads in flight get up to a second of real time a frame, so game time does not outrun them.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (background > 0 && watch.ElapsedMilliseconds < 1000)
            {
                Thread.Sleep(1);
            }
            Time.frameCount++;
            // Every frame advances exactly FrameTime of game time however long it really took,
            // unlike Unity, where deltaTime is the measured time of the last frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            keys = nextKeys;
            nextKeys = new HashSet<KeyCode>();
            Action action;
            while (mainThread.TryDequeue(out action))
            {
                Guard(action);
            }
            foreach (MonoBehaviour script in Scripts())
            {
                if (!script.isActiveAndEnabled)
                {
                    continue;
                }
                if (!script.started)
                {
                    script.RunStart();
                }
                if (script.isActiveAndEnabled)
                {
                    script.Message("Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.finished && coroutine.owner && coroutine.Ready())
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.finished || !c.owner);
            foreach (Pending invoke in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.target)
                {
                    Call(invoke.target, invoke.method, null);
                }
            }
            if (LateFrame != null)
            {
                Guard(LateFrame);
            }
            foreach (Pending destroy in destroys.Where(d => d.due <= Time.time).ToArray())
            {
                destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
        }

        /// <summary>Empties the scene and the host's state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyNow(root);
            }
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            mainThread = new ConcurrentQueue<Action>();
            keys.Clear();
            nextKeys.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            QuitRequested = false;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            if (Resetting != null)
            {
                Resetting();
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            var found = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
            {
                found.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            }
            return found;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj)
            {
                destroys.Add(new Pending { target = obj, due = Time.time + t });
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToArray().Reverse())
                {
                    DestroyComponent(component);
                }
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.children.Remove(go.transform);
                }
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour)
            {
                behaviour.Sleep();
                if (behaviour.awoken)
                {
                    behaviour.Message("OnDestroy");
                }
                if (behaviour is MonoBehaviour script)
                {
                    script.StopAllCoroutines();
                }
            }
            component.destroyed = true;
        }

        /// <summary>Calls a script's method; an exception is logged as Unity logs it and the frames go on.</summary>
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done = () => true;
        internal Func<float> prog;

        public bool isDone { get { return done(); } }
        public float progress { get { return isDone ? 1f : prog == null ? 0f : prog(); } }
    }

    /// <summary>A running coroutine: waits a frame for null or a number, game time for WaitForSeconds, until done for WWW,
    /// AsyncOperation, a Coroutine or a nested IEnumerator.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool finished;
        private IEnumerator routine;
        private object waitFor;
        private int frame;
        private float time;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready()
        {
            switch (waitFor)
            {
                case Coroutine nested: return nested.finished;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation operation: return operation.isDone;
                case WaitForSeconds _: return Time.time >= time - 1e-4f;
                default: return Time.frameCount >= frame;
            }
        }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    finished = true;
                    return;
                }
            }
            catch (Exception e)
            {
                finished = true;
                Debug.LogException(e);
                return;
            }
            waitFor = routine.Current;
            frame = Time.frameCount + 1;
            if (waitFor is WaitForSeconds wait)
            {
                time = Time.time + wait.seconds;
            }
            else if (waitFor is IEnumerator nested && !(waitFor is CustomYieldInstruction))
            {
                waitFor = owner.StartCoroutine(nested) ?? (object)routine;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
    }

    /// <summary>
    /// Only a subset of Unity's keys, numbered in sequence here rather than with Unity's values
    /// (Backspace is 8 in Unity, 1 here), so an int cast to KeyCode names a different key.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Menu, Home
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.LogSink(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// The level becomes a text prefix on the one sink, where Unity keeps a separate log type
        /// for warnings, errors and exceptions.
        /// </summary>
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
        /// <summary>
        /// Empty body: Unity draws the line in the editor's Scene view, here nothing is drawn.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxPlayer, Android, IPhonePlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever machine runs the host, unlike Unity, which reports the platform
        /// it runs on; streamingAssetsPath below uses the Android jar form to match.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return "jar:file://" + EngineHost.DataPath + "!/assets"; } }
        public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
        /// <summary>
        /// Only logs the URL; Unity opens it with the system's handler, such as a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
