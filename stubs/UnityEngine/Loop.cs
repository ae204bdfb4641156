// Stand-in for the Unity engine's player loop, coroutines, Time and Input: not the engine; a plain
// working replacement so the game's code runs outside Unity. HostLoop is the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's frame loop (not Unity's API): the host ticks frames through it.</summary>
    public static class HostLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> Operations = new List<AsyncOperation>();
        static readonly List<(Object obj, double at)> Doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs each frame after coroutines, before deferred destruction (DOTween steps here).</summary>
        public static event Action OnFrame;
        /// <summary>Runs on Reset, after every object is gone (DOTween clears its tweens here).</summary>
        public static event Action OnReset;

        public static void Tick(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            foreach (var op in Operations.ToList()) op.Step();
            foreach (var mb in Behaviours.ToList())
                if (!mb._destroyed && !mb._started && mb._awoken && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            var ready = Behaviours.Where(b => b._started).ToList();
            foreach (var mb in ready) if (!mb._destroyed && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var mb in ready) if (!mb._destroyed && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            // Coroutines resume here only after every LateUpdate. In Unity, coroutines that yield
            // null or WaitForSeconds resume after Update and before LateUpdate.
            foreach (var c in Routines.ToList()) c.Step();
            OnFrame?.Invoke();
            foreach (var d in Doomed.Where(d => d.at <= Time.timeAsDouble + 1e-6).ToList())
            {
                Doomed.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Tick(); }
        public static void RunSeconds(float seconds)
        {
            double end = Time.timeAsDouble + seconds - 1e-6;
            while (Time.timeAsDouble < end) Tick();
        }
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            double end = Time.timeAsDouble + maxSeconds;
            while (!done())
            {
                if (Time.timeAsDouble >= end) return false;
                Tick();
            }
            return true;
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in Behaviours.ToList()) if (!mb._destroyed && mb._awoken) Call(mb, "OnApplicationPause", paused);
        }

        public static void Reset()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            Objects.Clear(); Behaviours.Clear(); Routines.Clear(); Operations.Clear(); Doomed.Clear();
            OnReset?.Invoke();
            SceneManagement.SceneManager.Clear();
            Time.Clear();
            Input.EndFrame();
            PlayerPrefs.Unload();
            Application.HasQuit = false;
        }

        /// <summary>Calls a lifecycle message by name (private ones too); exceptions are logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name);
            if (!Methods.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                Methods[key] = m;
            }
            try { return m?.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb._destroyed) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var g in Affected(go).ToList())
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Wake(mb);
                    else
                    {
                        if (mb.enabled) Call(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
        }

        static IEnumerable<GameObject> Affected(GameObject g) =>
            new[] { g }.Concat(g.transform._children.Where(c => c.gameObject.activeSelf).ToList().SelectMany(c => Affected(c.gameObject)));

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            Routines.Add(c);
            c.Step();
            return c;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if ((object)obj != null) Doomed.Add((obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
                foreach (var g in GameObject.Tree(go).ToList())
                {
                    foreach (var c in g._components.ToList()) DestroyComponent(c);
                    g._destroyed = true;
                    Objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                c.gameObject._components.Remove(c);
                DestroyComponent(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb._awoken)
                {
                    if (mb.isActiveAndEnabled) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                Behaviours.Remove(mb);
            }
            c._destroyed = true;
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators stepped once a frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        double _until;
        int _frame = -1;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }

        internal void Stop() { _done = true; HostLoop.Routines.Remove(this); }

        bool Ready()
        {
            switch (_wait)
            {
                case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= _until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            if (_done || _frame == Time.frameCount || !Ready()) return;
            _frame = Time.frameCount;
            while (true)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                _wait = top.Current;
                if (_wait is IEnumerator e2 && !(_wait is CustomYieldInstruction)) { _stack.Push(e2); continue; }
                if (_wait is WaitForSeconds w) _until = Time.timeAsDouble + w._seconds;
                if (Ready() && _wait is Coroutine) continue;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }


    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    /// <summary>Completes over the next frames (FramesToFinish), then runs its work once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Action _work;
        internal int _frames;
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        internal AsyncOperation(Action work, int frames)
        {
            _work = work;
            _frames = frames;
            if (frames <= 0) Finish();
            else HostLoop.Operations.Add(this);
        }

        internal void Step()
        {
            progress = Math.Min(0.9f, progress + 0.9f / _frames);
            if (progress >= 0.9f) Finish();
        }

        void Finish()
        {
            HostLoop.Operations.Remove(this);
            _work?.Invoke();
            progress = 1f;
            isDone = true;
        }
    }

    public static class Time
    {
        static double _time;
        public static float deltaTime { get; private set; }
        public static double timeAsDouble => _time;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            _time += dt;
        }

        internal static void Clear()
        {
            _time = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        /// <summary>
        /// The value is only stored in this stub and nothing reads it; in Unity it decides whether
        /// more than one touch is reported.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Host hook: the key reads as pressed down until the end of the next frame.</summary>
        public static void PressKey(KeyCode key) => Down.Add(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        internal static void EndFrame() => Down.Clear();
    }
}
