// Stand-in for the Unity player that runs the scripts (no renderer, no window): it holds the loaded
// scene's objects, sends the scripts' messages in Unity's order frame by frame, runs coroutines and
// repeating calls, and loads scenes. Its public members are the host's: the example and the tests
// register scene builders, load a scene, feed input and run frames with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public int frame;
        }

        sealed class Repeating
        {
            public MonoBehaviour owner;
            public string method;
            public float next;
            public float rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        static readonly List<Routine> routines = new List<Routine>();

        static readonly List<Repeating> repeating = new List<Repeating>();

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static bool building;

        static string pendingScene;

        static int frame;

        /// <summary>Where scene loads, logs, exceptions, URLs, sounds and quitting are printed.</summary>
        public static TextWriter Out = Console.Out;

        public static string Scene { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static int SoundsPlayed { get; internal set; }

        /// <summary>The loaded scene's objects, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        public static void Register(string scene, Action build) => scenes[scene] = build;

        /// <summary>Starts afresh, as a new run of the game does, with the given scene.</summary>
        public static void Boot(string scene)
        {
            Time.Reset();
            Input.Reset();
            AudioListener.volume = 1f;
            QuitRequested = false;
            SoundsPlayed = 0;
            Load(scene);
        }

        /// <summary>Keeps an object and its children out of the scene until Instantiate clones it.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject g in root.Tree())
            {
                objects.Remove(g);
                g.inScene = false;
            }
            return root;
        }

        public static void Hold(KeyCode key, bool held) => Input.Hold(key, held);

        public static void Mouse(float x, float y, bool click) => Input.Mouse(x, y, click);

        public static void Touch(float x, float y) => Input.TouchAt(new Vector2(x, y));

        public static void Untouch() => Input.TouchAt(null);

        public static void Focus(bool focused)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (Live(script))
                {
                    Send(script, "OnApplicationFocus", focused);
                }
            }
        }

        /// <summary>
        /// One frame of the given real length: Start for new scripts, physics, Update, coroutines and
        /// repeating calls, animation, LateUpdate, then a scene load that was asked for.
        /// </summary>
        public static void Frame(float seconds)
        {
            frame++;
            Time.Advance(seconds);
            Input.BeginFrame();
            foreach (MonoBehaviour script in Scripts())
            {
                if (!script.started && Live(script))
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            if (Time.deltaTime > 0f)
            {
                // Physics steps once per frame with the whole deltaTime, and not at all when it is
                // 0. Unity steps in fixed slices, none or several per frame.
                Physics.Step(Time.deltaTime);
            }
            SendToStarted("Update");
            RunRoutines();
            RunRepeating();
            foreach (GameObject g in objects.ToArray())
            {
                Animation animation = g.active ? g.GetComponent<Animation>() : null;
                animation?.Advance(Time.deltaTime);
            }
            SendToStarted("LateUpdate");
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        internal static void Print(string line) => Out.WriteLine(line);

        internal static void RequestLoad(string scene) => pendingScene = scene;

        static void Load(string scene)
        {
            if (!scenes.ContainsKey(scene))
            {
                Print("no scene named " + scene);
                return;
            }
            // The old scene's objects are dropped without OnDisable or OnDestroy, which Unity
            // sends when a scene unloads.
            objects.Clear();
            routines.Clear();
            repeating.Clear();
            Physics.Reset();
            Scene = scene;
            building = true;
            try
            {
                scenes[scene]();
            }
            finally
            {
                building = false;
            }
            Print("loaded " + scene);
            foreach (GameObject g in objects.ToArray())
            {
                Wake(g);
            }
        }

        internal static void Add(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
        }

        /// <summary>Awake once, then OnEnable, for the scripts of a scene object active in the hierarchy.</summary>
        internal static void Wake(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour script)
                {
                    Wake(script);
                }
            }
        }

        internal static void Wake(MonoBehaviour script)
        {
            GameObject g = script.gameObject;
            if (building || !g.inScene || !g.active)
            {
                return;
            }
            if (!script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            if (script.enabled && g.active)
            {
                Send(script, "OnEnable");
            }
        }

        internal static void SetActive(GameObject g, bool value, bool recursive)
        {
            List<GameObject> tree = new List<GameObject>(g.Tree());
            bool[] before = tree.ConvertAll(o => o.active).ToArray();
            foreach (GameObject o in recursive ? tree : new List<GameObject> { g })
            {
                o.activeSelf = value;
            }
            for (int i = 0; i < tree.Count; i++)
            {
                if (tree[i].active && !before[i])
                {
                    Wake(tree[i]);
                }
                else if (!tree[i].active && before[i])
                {
                    // Deactivation here only stops the object's coroutines, while Unity also sends
                    // OnDisable.
                    routines.RemoveAll(r => r.owner.gameObject == tree[i]);
                }
            }
        }

        static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour script)
                    {
                        scripts.Add(script);
                    }
                }
            }
            return scripts;
        }

        static bool Live(MonoBehaviour script) => script.gameObject.inScene && script.gameObject.active && script.enabled;

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && Live(script))
                {
                    Send(script, message);
                }
            }
        }

        /// <summary>Calls a message by name on a script, of any visibility; an exception is printed.</summary>
        internal static bool Send(MonoBehaviour script, string message, params object[] args)
        {
            Type type = script.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, type.Name + "." + message);
            }
            return true;
        }

        static void Report(Exception e, string where) => Print(e.GetType().Name + ": " + e.Message + " (in " + where + ")");

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            if (Step(routine))
            {
                routines.Add(routine);
            }
        }

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        static bool Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Report(e, routine.owner.GetType().Name + " coroutine");
                return false;
            }
            routine.frame = frame;
            // Only WaitForSeconds delays. Any other yielded value, a nested coroutine too, resumes
            // on the next frame, whereas Unity waits for that coroutine to end.
            routine.wakeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }

        static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.frame < frame && Time.time >= routine.wakeAt && routines.Contains(routine) && !Step(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            repeating.Add(new Repeating { owner = owner, method = method, next = Time.time + time, rate = rate });
        }

        static void RunRepeating()
        {
            foreach (Repeating call in repeating.ToArray())
            {
                while (Time.time >= call.next)
                {
                    call.next += call.rate;
                    if (Live(call.owner))
                    {
                        Send(call.owner, call.method);
                    }
                }
            }
        }
    }
}
