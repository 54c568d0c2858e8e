// Engine stand-in: input state; keys are set by hosts and tests (SetKey), presses and releases count as
// "down"/"up" until the next frame (NextFrame, called by the frame loop). No mouse buttons or touches are given.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool multiTouchEnabled { get; set; } = true;

        // --- stand-in controls ---
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            else if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
        }

        // Ends the frame's down/up states; also releases every key with reset.
        public static void NextFrame(bool reset = false)
        {
            s_Down.Clear();
            s_Up.Clear();
            if (reset) s_Held.Clear();
        }

        // --- engine API ---
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
    }
}
