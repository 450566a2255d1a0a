// Stand-in for the engine's input: keys, mouse and touches, set from outside (by the host)
// between frames; presses, releases and touch phases take effect at the next frame.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode { None = 0, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public static class Input {
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), released = new HashSet<string>();
        static readonly HashSet<string> pressedNext = new HashSet<string>(), releasedNext = new HashSet<string>();
        static readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
        static readonly HashSet<int> lifted = new HashSet<int>();
        static readonly Dictionary<int, Touch> current = new Dictionary<int, Touch>();
        static Touch[] touchArray = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return (Touch[])touchArray.Clone(); } }

        static string Name(KeyCode key) {
            switch (key) {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                default: return key.ToString().ToLowerInvariant();
            }
        }
        static string Mouse(int button) { return "mouse " + button; }

        /// <summary>
        /// An unknown key name simply gives false here, unlike Unity, which throws an
        /// ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
        public static bool GetKeyDown(string name) { return pressed.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
        public static bool GetKeyUp(string name) { return released.Contains(name); }
        public static bool GetMouseButton(int button) { return GetKey(Mouse(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(Mouse(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(Mouse(button)); }

        /// <summary>Presses or releases a key by its name ("w", "space", "up") for the next frames.</summary>
        public static void SetKey(string name, bool down) {
            if (down) { held.Add(name); pressedNext.Add(name); } else { held.Remove(name); releasedNext.Add(name); }
        }
        public static void SetMouseButton(int button, bool down) { SetKey(Mouse(button), down); }
        public static void SetMousePosition(Vector2 position) { mousePosition = position; }

        /// <summary>Puts a finger down at a screen point, or moves it there.</summary>
        public static void SetTouch(int fingerId, Vector2 position) { fingers[fingerId] = position; lifted.Remove(fingerId); }
        public static void LiftTouch(int fingerId) { if (fingers.ContainsKey(fingerId)) lifted.Add(fingerId); }

        internal static void BeginFrame() {
            pressed.UnionWith(pressedNext); pressedNext.Clear();
            released.UnionWith(releasedNext); releasedNext.Clear();
            foreach (int id in new List<int>(current.Keys)) {
                if (!fingers.ContainsKey(id)) current.Remove(id);
            }
            List<Touch> list = new List<Touch>();
            List<int> ended = new List<int>();
            foreach (KeyValuePair<int, Vector2> finger in fingers) {
                Touch t;
                if (current.TryGetValue(finger.Key, out Touch old)) {
                    t = old;
                    t.deltaPosition = finger.Value - old.position;
                    t.phase = t.deltaPosition.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                    if (lifted.Contains(finger.Key)) { t.phase = TouchPhase.Ended; ended.Add(finger.Key); }
                } else {
                    t = new Touch { fingerId = finger.Key, phase = TouchPhase.Began, tapCount = 1, pressure = 1, maximumPossiblePressure = 1 };
                }
                t.position = finger.Value;
                t.rawPosition = finger.Value;
                t.deltaTime = Time.unscaledDeltaTime;
                current[finger.Key] = t;
                list.Add(t);
            }
            foreach (int id in ended) { fingers.Remove(id); lifted.Remove(id); }
            touchArray = list.ToArray();
        }

        internal static void EndFrame() {
            pressed.Clear();
            released.Clear();
        }
    }
}
