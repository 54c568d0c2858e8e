// Engine stand-in: input state; keys, the mouse position and buttons and the wheel are set by hosts and tests
// (SetKey, SetMousePosition, SetMouseButton, SetMouseScroll), presses and releases count as "down"/"up" until the
// next frame (NextFrame, called by the frame loop). The left button held or released is also the one touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly HashSet<int> s_MouseHeld = new HashSet<int>(), s_MouseDown = new HashSet<int>(), s_MouseUp = new HashSet<int>();
        static Vector3 s_MousePosition, s_LastMousePosition;
        static Vector2 s_MouseScroll;

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static Vector2 mouseScrollDelta { get { return s_MouseScroll; } }
        public static bool multiTouchEnabled { get; set; } = true;

        // --- stand-in controls ---
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_Held.Add(key)) s_Down.Add(key);
            else if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
        }

        public static void SetMousePosition(Vector2 position) { s_MousePosition = new Vector3(position.x, position.y, 0f); }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && s_MouseHeld.Add(button)) s_MouseDown.Add(button);
            else if (!pressed && s_MouseHeld.Remove(button)) s_MouseUp.Add(button);
        }

        public static void SetMouseScroll(Vector2 delta) { s_MouseScroll = delta; }

        // Ends the frame's down/up states and the wheel's turn; also releases every key and button with reset.
        public static void NextFrame(bool reset = false)
        {
            s_Down.Clear();
            s_Up.Clear();
            s_MouseDown.Clear();
            s_MouseUp.Clear();
            s_MouseScroll = Vector2.zero;
            s_LastMousePosition = s_MousePosition;
            if (reset) { s_Held.Clear(); s_MouseHeld.Clear(); s_MousePosition = s_LastMousePosition = Vector3.zero; }
        }

        // --- engine API ---
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static bool GetMouseButton(int button) { return s_MouseHeld.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp.Contains(button); }

        public static int touchCount { get { return touches.Length; } }

        public static Touch[] touches
        {
            get
            {
                if (!GetMouseButton(0) && !GetMouseButtonUp(0)) return new Touch[0];
                TouchPhase lPhase = GetMouseButtonDown(0) ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended
                    : s_MousePosition != s_LastMousePosition ? TouchPhase.Moved : TouchPhase.Stationary;
                return new[] { new Touch { fingerId = 0, position = s_MousePosition, phase = lPhase } };
            }
        }
    }
}
