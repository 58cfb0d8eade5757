// Stand-in for the Unity engine: the frame loop the host drives (messages, coroutines, Invoke, scenes, clocks).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait { None, Frame, Seconds, EndOfFrame, Routine, Operation }

        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Wait wait;
        private int readyFrame;
        private float resumeTime;
        private object waitingOn;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop() => done = true;

        internal bool IsReady(bool endOfFrame)
        {
            if (done)
                return false;
            if (endOfFrame)
                return wait == Wait.EndOfFrame;
            switch (wait)
            {
                case Wait.Frame: return Time.frameCount >= readyFrame;
                case Wait.Seconds: return Time.time >= resumeTime - 0.0001f;
                case Wait.Routine: return ((Coroutine)waitingOn).done;
                case Wait.Operation: return ((AsyncOperation)waitingOn).isDone;
                default: return false;
            }
        }

        internal void Resume()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case WaitForSeconds seconds:
                        wait = Wait.Seconds;
                        resumeTime = Time.time + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        wait = Wait.EndOfFrame;
                        return;
                    case Coroutine routine:
                        if (routine.done)
                            continue;
                        wait = Wait.Routine;
                        waitingOn = routine;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone)
                            continue;
                        wait = Wait.Operation;
                        waitingOn = operation;
                        return;
                    default:
                        wait = Wait.Frame;
                        readyFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }

    /// <summary>Runs await continuations on the frame loop, as Unity's SynchronizationContext does.</summary>
    internal sealed class FrameSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        private readonly AutoResetEvent posted = new AutoResetEvent(false);
        private int outstanding;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue((d, state));
            posted.Set();
        }

        /// <summary>
        /// Runs the callback at once on the calling thread. Unity's context, when called from
        /// another thread, queues the callback for the main thread and waits for it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override void OperationStarted() => Interlocked.Increment(ref outstanding);
        public override void OperationCompleted() => Interlocked.Decrement(ref outstanding);
        public override SynchronizationContext CreateCopy() => this;

        // async 작업이 진행 중이면 다른 스레드의 I/O 완료를 잠시 기다린다.
        public void Drain()
        {
            // Unity's own context never waits like this; only here can a frame stall for up to 100
            // ms.
            if (queue.IsEmpty && Volatile.Read(ref outstanding) > 0)
                posted.WaitOne(100);
            for (int count = queue.Count; count > 0 && queue.TryDequeue(out var item); count--)
            {
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>The host's handle on the engine: it steps frames, and the engine keeps the objects alive between them.</summary>
    public static class Engine
    {
        public const float DeltaTime = 1f / 60f;

        /// <summary>Where Debug.Log and friends go.</summary>
        public static Action<string> logHandler = Console.WriteLine;
        public static bool isQuitRequested { get; internal set; }

        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad");
        private static readonly Scene defaultScene = new Scene("Untitled");
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Stack<Scene> building = new Stack<Scene>();
        private static readonly FrameSynchronizationContext context = new FrameSynchronizationContext();

        internal static Scene CreationScene => building.Count > 0 ? building.Peek() : SceneManager.activeScene ?? defaultScene;

        /// <summary>Objects made inside this scope belong to the scene given and get no messages until it ends (as a scene loads).</summary>
        internal static IDisposable Building(Scene scene)
        {
            building.Push(scene);
            return new Scope(() => building.Pop());
        }

        /// <summary>Objects made inside this scope are assets (prefabs): never updated, only instantiated.</summary>
        public static IDisposable Assets() => Building(null);

        private sealed class Scope : IDisposable
        {
            private Action onDispose;
            public Scope(Action onDispose) { this.onDispose = onDispose; }
            public void Dispose() { onDispose?.Invoke(); onDispose = null; }
        }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, Invoke, clocks, await continuations, end of frame.</summary>
        public static void Step()
        {
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);

            Time.frameCount++;
            Time.time += DeltaTime;
            Input.NextFrame();

            SceneManager.ProcessPending();
            RunStarts();

            // Only Update is sent. FixedUpdate and LateUpdate, which Unity also calls each frame,
            // never reach scripts here.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (IsLive(behaviour) && behaviour.enabled && behaviour.started)
                    Messages.Call(behaviour, "Update");
            }

            ResumeCoroutines(false);

            foreach (var invoke in invokes.Where(i => Time.time >= i.time - 0.0001f).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.isDestroyed)
                    Messages.Call(invoke.owner, invoke.method);
            }

            foreach (var ticking in components.OfType<ITicking>().ToList())
            {
                var component = (Component)ticking;
                if (!component.isDestroyed && component.gameObject.scene != null && component.gameObject.activeInHierarchy)
                    ticking.Tick(DeltaTime);
            }

            context.Drain();

            ResumeCoroutines(true);
            ProcessDestroys();
        }

        private static bool IsLive(MonoBehaviour behaviour) =>
            !behaviour.isDestroyed && behaviour.awoken && behaviour.gameObject.scene != null && behaviour.gameObject.activeInHierarchy;

        private static void RunStarts()
        {
            while (true)
            {
                var ready = pendingStarts.Where(b => IsLive(b) && b.enabled && !b.started).ToList();
                pendingStarts.RemoveAll(b => b.isDestroyed || b.started || ready.Contains(b));
                if (ready.Count == 0)
                    return;
                foreach (var behaviour in ready)
                {
                    if (behaviour.started || !IsLive(behaviour))
                        continue;
                    behaviour.started = true;
                    if (Messages.Call(behaviour, "Start") is IEnumerator routine)
                        behaviour.StartCoroutine(routine);
                }
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var routine in coroutines.ToList())
            {
                if (routine.owner.isDestroyed)
                    routine.Stop();
                else if (routine.IsReady(endOfFrame))
                    routine.Resume();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            if (owner.isDestroyed || !owner.gameObject.activeInHierarchy)
            {
                // Unity reports this case as an error; the stub logs a warning and returns a
                // coroutine already marked done.
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                coroutine.Stop();
                return coroutine;
            }
            coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var routine in coroutines.Where(c => c.owner == owner))
                routine.Stop();
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        internal static void OnObjectCreated(GameObject go) => objects.Add(go);

        internal static void OnComponentAdded(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour && building.Count == 0 && component.gameObject.scene != null && component.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        internal static void OnInstantiated(GameObject clone)
        {
            if (building.Count == 0 && clone.scene != null && clone.activeInHierarchy)
                Activate(clone);
        }

        /// <summary>Awake and OnEnable for every script under the object that is active, as a scene load or SetActive(true) does.</summary>
        internal static void Activate(GameObject root)
        {
            if (!root.activeInHierarchy || root.scene == null)
                return;
            foreach (var behaviour in root.components.OfType<MonoBehaviour>().ToList())
            {
                if (root.activeInHierarchy)
                    Wake(behaviour);
            }
            foreach (var source in root.components.OfType<AudioSource>().Where(s => s.playOnAwake && s.enabled))
                source.Play();
            foreach (var child in root.transform.children.ToList())
                Activate(child.gameObject);
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (behaviour.isDestroyed)
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableCalled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableCalled = true;
                Messages.Call(behaviour, "OnEnable");
            }
            if (!behaviour.started)
                pendingStarts.Add(behaviour);
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.enableCalled)
                return;
            behaviour.enableCalled = false;
            Messages.Call(behaviour, "OnDisable");
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (building.Count > 0 || go.scene == null)
                return;
            if (nowActive)
            {
                Activate(go);
                return;
            }
            foreach (var t in go.transform.SelfAndDescendants())
            {
                foreach (var behaviour in t.gameObject.components.OfType<MonoBehaviour>())
                {
                    Disable(behaviour);
                    StopCoroutines(behaviour);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour component)
        {
            if (!(component is MonoBehaviour behaviour) || !behaviour.awoken || building.Count > 0 || !IsLive(behaviour))
                return;
            if (behaviour.enabled)
                Wake(behaviour);
            else
                Disable(behaviour);
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroys.Contains(obj))
                pendingDestroys.Add(obj);
        }

        private static void ProcessDestroys()
        {
            var list = pendingDestroys.ToList();
            pendingDestroys.Clear();
            foreach (var obj in list)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToList())
                        DestroyNow(child.gameObject);
                    foreach (var component in go.components.ToList())
                        DestroyComponent(component);
                    go.transform.parent?.children.Remove(go.transform);
                    go.isDestroyed = true;
                    objects.Remove(go);
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour);
                StopCoroutines(behaviour);
                if (behaviour.awoken)
                    Messages.Call(behaviour, "OnDestroy");
            }
            component.isDestroyed = true;
            components.Remove(component);
        }

        /// <summary>The root objects of every loaded scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> rootObjects => objects.Where(o => o.transform.parent == null && o.scene != null).ToList();

        internal static IEnumerable<GameObject> Roots(Scene scene) =>
            objects.Where(o => o.transform.parent == null && o.ownScene == scene).ToList();

        internal static void Quit()
        {
            // Quit only sets the flag and sends OnApplicationQuit. Unlike a Unity player shutting
            // down, no object is destroyed, so OnDisable and OnDestroy are not sent, and frames
            // keep stepping until the host stops.
            if (isQuitRequested)
                return;
            isQuitRequested = true;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => b.awoken && !b.isDestroyed).ToList())
                Messages.Call(behaviour, "OnApplicationQuit");
        }
    }

    /// <summary>Components with a clock the frame loop advances (audio, animation, video, particles).</summary>
    internal interface ITicking
    {
        void Tick(float deltaTime);
    }

    public static class Time
    {
        /// <summary>
        /// Always 1/60 s, and Step adds exactly that to time, with no timeScale. In Unity,
        /// deltaTime is the measured length of the last frame, scaled by timeScale.
        /// </summary>
        public static float deltaTime => Engine.DeltaTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
