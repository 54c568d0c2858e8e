// Engine stand-in: input state set by hosts and tests (SetKey, SetMouseButton, SetTouch, ...);
// presses and releases count as "down"/"up" until the next frame (NextFrame, called by the frame loop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly bool[] s_MouseHeld = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        // --- stand-in controls ---
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            else if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !s_MouseHeld[button]) s_MouseDown[button] = true;
            else if (!pressed && s_MouseHeld[button]) s_MouseUp[button] = true;
            s_MouseHeld[button] = pressed;
        }

        // Puts a finger down (phase Began) or moves it (Moved).
        public static void SetTouch(int fingerId, Vector2 position)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0)
            {
                s_Touches.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, tapCount = 1, phase = TouchPhase.Began });
                return;
            }
            Touch touch = s_Touches[i];
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            touch.phase = TouchPhase.Moved;
            s_Touches[i] = touch;
        }

        // Lifts a finger (phase Ended; the touch disappears at the next frame).
        public static void ReleaseTouch(int fingerId)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch touch = s_Touches[i];
            touch.phase = TouchPhase.Ended;
            touch.deltaPosition = Vector2.zero;
            s_Touches[i] = touch;
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        // Ends the frame's down/up states and settles touches; also clears everything with reset.
        public static void NextFrame(bool reset = false)
        {
            s_Down.Clear();
            s_Up.Clear();
            Array.Clear(s_MouseDown, 0, 3);
            Array.Clear(s_MouseUp, 0, 3);
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch touch = s_Touches[i];
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                s_Touches[i] = touch;
            }
            mouseScrollDelta = Vector2.zero;
            if (reset)
            {
                s_Held.Clear();
                Array.Clear(s_MouseHeld, 0, 3);
                s_Touches.Clear();
                s_Axes.Clear();
                mousePosition = Vector3.zero;
                acceleration = Vector3.zero;
                multiTouchEnabled = true;
            }
        }

        // --- engine API ---
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool anyKey { get { return s_Held.Count > 0 || Array.IndexOf(s_MouseHeld, true) >= 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || Array.IndexOf(s_MouseDown, true) >= 0; } }

        // Key names as the engine writes them: "a", "1", "up", "left shift", "space", "escape", "[1]" ...
        static KeyCode KeyFromName(string name)
        {
            KeyCode key;
            string n = name.Trim();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            if (Enum.TryParse(n.Replace(" ", ""), true, out key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetMouseButton(int button) { return s_MouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }

        public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
    }
}
