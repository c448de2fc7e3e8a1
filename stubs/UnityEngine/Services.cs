// Stand-in for Unity's static services: Time, Input (fed by the host each frame), Screen,
// Application, PlayerPrefs (kept for the life of the process) and Debug, with their enums.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            timeScale = 1f;
        }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable fixed values in this stub, unlike Unity, where they are
        /// read only and give the real window size.
        /// </summary>
        public static int width { get; set; } = 800;

        public static int height { get; set; } = 480;
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.RequestLoad(name);

        /// <summary>
        /// Only prints a line in this stub, unlike Unity, which opens the URL.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("open url " + url);

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Print("quit");
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => ints[key] = value;

        public static void DeleteAll() => ints.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("log: " + message);

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver = 1
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        R = 114,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }

        public Vector2 position { get; internal set; }

        public Vector2 deltaPosition { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        static HashSet<KeyCode> released = new HashSet<KeyCode>();

        static bool click;

        static bool mouseDown;

        static Vector2? touchAt;

        static Touch? touch;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => touch.HasValue ? 1 : 0;

        /// <summary>
        /// The index is ignored in this stub, which holds at most one touch, unlike Unity's list of
        /// touches.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        /// <summary>
        /// Buttons other than 0 always read false in this stub, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        internal static void Reset()
        {
            held.Clear();
            heldBefore.Clear();
            mousePosition = Vector3.zero;
            click = false;
            touchAt = null;
            touch = null;
        }

        internal static void Hold(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void Mouse(float x, float y, bool down)
        {
            mousePosition = new Vector3(x, y, 0f);
            click = down;
        }

        internal static void TouchAt(Vector2? at) => touchAt = at;

        /// <summary>Turns what the host holds now into this frame's presses, releases, click and touch.</summary>
        internal static void BeginFrame()
        {
            pressed = new HashSet<KeyCode>(held);
            pressed.ExceptWith(heldBefore);
            released = new HashSet<KeyCode>(heldBefore);
            released.ExceptWith(held);
            heldBefore = new HashSet<KeyCode>(held);
            mouseDown = click;
            click = false;
            if (!touchAt.HasValue)
            {
                touch = null;
            }
            else if (!touch.HasValue)
            {
                touch = new Touch { phase = TouchPhase.Began, position = touchAt.Value };
            }
            else
            {
                Vector2 delta = new Vector2(touchAt.Value.x - touch.Value.position.x, touchAt.Value.y - touch.Value.position.y);
                bool moved = delta.x != 0f || delta.y != 0f;
                touch = new Touch { phase = moved ? TouchPhase.Moved : TouchPhase.Stationary, position = touchAt.Value, deltaPosition = delta };
            }
        }
    }
}
