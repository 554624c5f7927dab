// Stand-in for Unity's player loop (life-cycle messages, coroutines, Time): the host calls PlayerLoopDriver.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopDriver
    {
        private static readonly List<Component> _live = new List<Component>();
        private static readonly List<(Object target, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly ConcurrentQueue<Action> _mainThreadQueue = new ConcurrentQueue<Action>();
        private static int _mainThreadId = Environment.CurrentManagedThreadId;

        public static bool QuitRequested { get; set; }

        internal static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThreadId;

        internal static void RunOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                _mainThreadQueue.Enqueue(action);
            }
        }

        internal static void Register(Component component)
        {
            if (Messages.HasLoop(component.GetType()))
            {
                _live.Add(component);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay) => _destroyQueue.Add((target, Time.time + delay));

        private static bool Runs(Component c) => !c.Destroyed && c.EnabledCalled;

        /// <summary>
        /// Unlike Unity, a frame here sends only Start, Update and LateUpdate to components.
        /// FixedUpdate, OnGUI and the other per-frame messages are never sent, and Register keeps a
        /// component only if it declares one of these three methods.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            Time.Advance(deltaTime);
            while (_mainThreadQueue.TryDequeue(out Action action))
            {
                action();
            }
            SceneManager.Step();
            Component[] snapshot = _live.ToArray();
            foreach (Component c in snapshot)
            {
                if (Runs(c) && !c.Started)
                {
                    c.Started = true;
                    Messages.Call(c, "Start");
                }
            }
            foreach (Component c in snapshot)
            {
                if (Runs(c) && c.Started)
                {
                    Messages.Call(c, "Update");
                }
            }
            Coroutines.Step(false);
            foreach (Component c in snapshot)
            {
                if (Runs(c) && c.Started)
                {
                    Messages.Call(c, "LateUpdate");
                }
            }
            Coroutines.Step(true);
            for (int i = 0; i < _destroyQueue.Count; i++)
            {
                if (_destroyQueue[i].at <= Time.time)
                {
                    Object target = _destroyQueue[i].target;
                    _destroyQueue.RemoveAt(i--);
                    Lifecycle.DestroyNow(target);
                }
            }
            _live.RemoveAll(c => c.Destroyed);
            GameObject.All.RemoveAll(g => g.Destroyed);
        }

        public static void Reset(string firstScene = "Main")
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!go.Destroyed && go.transform.parent is null)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in ScriptableObject.All.ToArray())
            {
                Lifecycle.DestroyNow(so);
            }
            GameObject.All.Clear();
            ScriptableObject.All.Clear();
            _live.Clear();
            _destroyQueue.Clear();
            _mainThreadQueue.Clear();
            Coroutines.Clear();
            Time.Reset();
            PlayerPrefs.ResetCache();
            Input.Reset();
            UI.GraphicRaycaster.PointerTargets.Clear();
            SceneManager.Reset(firstScene);
            Screen.Reset();
            QuitRequested = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // realtimeSinceStartup grows by the dt the host passes in, not by wall-clock time as
            // in Unity, so WaitForSecondsRealtime here counts simulated frame time only.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    internal static class Messages
    {
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters = 0) => _cache.GetOrAdd((type, name, parameters), key =>
        {
            for (Type t = key.Item1; t is not null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == key.Item2 && x.GetParameters().Length == key.Item3 && !x.ContainsGenericParameters);
                if (m is not null)
                {
                    return m;
                }
            }
            return null;
        });

        internal static bool HasLoop(Type type) => Find(type, "Start") is not null || Find(type, "Update") is not null || Find(type, "LateUpdate") is not null;

        internal static void Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m is not null && Invoke(target, m) is IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static object Invoke(object target, MethodInfo method, object[] args = null)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    internal static class Lifecycle
    {
        internal static void Refresh(Component c)
        {
            if (c.Destroyed || c.Owner is null)
            {
                return;
            }
            if (c.Owner.activeInHierarchy && c.Owner.InScene && !c.Awoken)
            {
                c.Awoken = true;
                Messages.Call(c, "Awake");
            }
            bool active = c.Owner.activeInHierarchy && c.Owner.InScene;
            bool want = active && !c.Destroyed && (!(c is Behaviour b) || b.enabled);
            if (want && !c.EnabledCalled)
            {
                c.EnabledCalled = true;
                Messages.Call(c, "OnEnable");
            }
            else if (!want && c.EnabledCalled)
            {
                c.EnabledCalled = false;
                Messages.Call(c, "OnDisable");
            }
            if (!c.Owner.activeInHierarchy && c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        private static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.Children)
            {
                Subtree(child.gameObject, list);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.Destroyed)
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Subtree(go, all);
                    foreach (Component c in all.SelectMany(g => g.Components).ToArray())
                    {
                        Disable(c);
                    }
                    foreach (Component c in all.SelectMany(g => g.Components).ToArray())
                    {
                        Kill(c);
                    }
                    go.transform.parent?.Children.Remove(go.transform);
                    foreach (GameObject g in all)
                    {
                        g.Destroyed = true;
                    }
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Disable(c);
                    Kill(c);
                    c.Owner.Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.Destroyed = true;
                    ScriptableObject.All.Remove(so);
                    break;
                default:
                    target.Destroyed = true;
                    break;
            }
        }

        private static void Disable(Component c)
        {
            if (c.EnabledCalled)
            {
                c.EnabledCalled = false;
                Messages.Call(c, "OnDisable");
            }
        }

        private static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Coroutines.StopInvokes(mb, null);
            }
            if (c.Awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            c.Destroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal object Waiting;
        internal float WaitStart;
        internal int YieldFrame;
        internal bool YieldedAtEnd;
        internal bool Done;
        internal string InvokeName;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f)
                {
                    _until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < _until)
                {
                    return true;
                }
                _until = -1f;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        private bool _isDone;
        private float _progress;

        public virtual bool isDone => _isDone;

        public virtual float progress => _progress;

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }

        protected internal void SetProgress(float value) => _progress = value;

        protected internal void Complete() => PlayerLoopDriver.RunOnMainThread(() =>
        {
            if (_isDone)
            {
                return;
            }
            _progress = 1f;
            _isDone = true;
            Action<AsyncOperation> handlers = _completed;
            _completed = null;
            try
            {
                handlers?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        });
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static bool _inEndPhase;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner, Root = routine };
            c.Stack.Push(routine);
            _running.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other)
                {
                    if (other.Done)
                    {
                        continue;
                    }
                    other.Waiters.Add(c);
                }
                c.Waiting = y;
                c.WaitStart = Time.time;
                c.YieldFrame = Time.frameCount;
                c.YieldedAtEnd = _inEndPhase;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endPhase)
        {
            if (c.Waiting is WaitForEndOfFrame)
            {
                return endPhase && (c.YieldFrame < Time.frameCount || !c.YieldedAtEnd);
            }
            if (endPhase || c.YieldFrame >= Time.frameCount)
            {
                return false;
            }
            switch (c.Waiting)
            {
                case WaitForSeconds w:
                    return Time.time >= c.WaitStart + w.Seconds;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        internal static void Step(bool endPhase)
        {
            _inEndPhase = endPhase;
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.Done)
                {
                    continue;
                }
                if (c.Owner.Destroyed || c.InvokeName is null && !c.Owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                }
                else if (Ready(c, endPhase))
                {
                    Advance(c);
                }
            }
            _inEndPhase = false;
            _running.RemoveAll(c => c.Done);
        }

        private static void Finish(Coroutine c)
        {
            if (c.Done)
            {
                return;
            }
            c.Done = true;
            foreach (Coroutine waiter in c.Waiters.ToArray())
            {
                if (!waiter.Done && waiter.Waiting == c && !waiter.Owner.Destroyed)
                {
                    Advance(waiter);
                }
            }
            c.Waiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.Owner == owner && (routine is not null && c == routine || enumerator is not null && c.Root == enumerator))
                {
                    Finish(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner) && c.InvokeName is null)
                {
                    Finish(c);
                }
            }
        }

        internal static void StopInvokes(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner) && c.InvokeName is not null && (name is null || c.InvokeName == name))
                {
                    Finish(c);
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) =>
            _running.Any(c => !c.Done && ReferenceEquals(c.Owner, owner) && c.InvokeName is not null && (name is null || c.InvokeName == name));

        internal static void Clear()
        {
            foreach (Coroutine c in _running)
            {
                c.Done = true;
            }
            _running.Clear();
        }
    }
}
