// Stand-in for the part of the Unity player that loads a scene and runs it: the lifecycle calls (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnApplicationPause, OnApplicationQuit), coroutines,
// Invoke timers and the frame clock. The host drives it: it builds the scene, calls LoadScene, then Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class Engine
    {
        internal class CoroutineRun
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float resumeAt;
            public int frame;
        }

        internal class InvokeTimer
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public float next;
            public float rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<CoroutineRun> coroutines = new List<CoroutineRun>();
        internal static List<InvokeTimer> invokes = new List<InvokeTimer>();
        internal static int holdRefresh;
        static bool loaded;
        /// <summary>
        /// Set while the app is in the background: as on a phone, it then gets no frames.
        /// </summary>
        static bool paused;
        static int frame;

        /// <summary>
        /// Set by Application.Quit; the host ends the game when it sees it.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// The scene's objects in creation order, prefabs left out.
        /// </summary>
        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(go => !go.InPrefab).ToList(); }
        }

        /// <summary>
        /// Keeps the object out of the scene: it and its children get no lifecycle calls and are not found.
        /// </summary>
        public static void MakePrefab(GameObject gameObject)
        {
            gameObject.prefab = true;
        }

        /// <summary>
        /// Wakes the scene the host built: Awake and OnEnable on each active behaviour in creation order, then,
        /// as Unity does as an app starts, OnApplicationPause(false).
        /// </summary>
        public static void LoadScene()
        {
            loaded = true;
            foreach (var go in objects.ToList())
            {
                Wake(go);
            }
            Pause(false);
        }

        internal static void Refresh(GameObject root)
        {
            if (!loaded || holdRefresh > 0)
            {
                return;
            }
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (var go in all)
            {
                Wake(go);
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children.ToList())
            {
                Collect(child.gameObject, all);
            }
        }

        static void Wake(GameObject go)
        {
            bool active = go.activeInHierarchy && !go.InPrefab && !go.destroyed;
            foreach (var behaviour in go.components.OfType<Behaviour>().ToList())
            {
                if (active && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                bool enable = active && behaviour.enabled && go.activeInHierarchy;
                if (enable && !behaviour.enabledCalled)
                {
                    behaviour.enabledCalled = true;
                    Call(behaviour, "OnEnable");
                }
                else if (!enable && behaviour.enabledCalled)
                {
                    behaviour.enabledCalled = false;
                    coroutines.RemoveAll(c => c.owner == behaviour);
                    Call(behaviour, "OnDisable");
                }
            }
        }

        /// <summary>
        /// One frame, none while paused: Start where due, Update, coroutines, Invoke timers, tweens, LateUpdate.
        /// </summary>
        public static void Step(float deltaTime)
        {
            if (paused)
            {
                return;
            }
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var running = Running();
            foreach (var behaviour in running)
            {
                if (behaviour.enabledCalled && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in running.Where(b => b.enabledCalled))
            {
                Call(behaviour, "Update");
            }
            foreach (var run in coroutines.ToList())
            {
                if (coroutines.Contains(run) && run.frame < frame && run.resumeAt <= Time.time)
                {
                    Advance(run);
                }
            }
            foreach (var timer in invokes.ToList())
            {
                while (invokes.Contains(timer) && timer.next <= Time.time && !timer.owner.destroyed)
                {
                    if (timer.rate < 0)
                    {
                        invokes.Remove(timer);
                    }
                    else
                    {
                        timer.next += timer.rate;
                    }
                    Run(() => timer.method.Invoke(timer.owner, null));
                }
            }
            LeanTween.Tick(deltaTime);
            foreach (var behaviour in Running())
            {
                Call(behaviour, "LateUpdate");
            }
            Input.keyDown.Clear();
        }

        public static void Pause(bool paused)
        {
            Engine.paused = paused;
            foreach (var behaviour in Running())
            {
                Call(behaviour, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Ends the game as Unity does: OnApplicationQuit on every behaviour, then PlayerPrefs are written.
        /// </summary>
        public static void Quit()
        {
            foreach (var behaviour in Running())
            {
                Call(behaviour, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        static List<Behaviour> Running()
        {
            return objects.ToList().SelectMany(go => go.components.OfType<Behaviour>()).Where(b => b.enabledCalled).ToList();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var run = new CoroutineRun { owner = owner, routine = routine };
            coroutines.Add(run);
            Advance(run);
            return new Coroutine();
        }

        static void Advance(CoroutineRun run)
        {
            bool more = false;
            Run(() => more = run.routine.MoveNext());
            if (!more)
            {
                coroutines.Remove(run);
                return;
            }
            run.frame = frame;
            run.resumeAt = run.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
        {
            var method = FindMethod(owner.GetType(), methodName, Type.EmptyTypes);
            invokes.Add(new InvokeTimer { owner = owner, method = method, next = Time.time + time, rate = rate });
        }

        static void Call(Behaviour behaviour, string methodName, params object[] args)
        {
            var method = FindMethod(behaviour.GetType(), methodName, args.Select(a => a.GetType()).ToArray());
            if (method != null)
            {
                Run(() => method.Invoke(behaviour, args));
            }
        }

        /// <summary>
        /// As in Unity, an exception in a script is logged and the frame goes on.
        /// </summary>
        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        static MethodInfo FindMethod(Type type, string methodName, Type[] parameters)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }
}
