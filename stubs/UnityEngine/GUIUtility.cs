// Engine stand-in: GUI control state (hot/keyboard control) and GUI/screen point conversion (identity).
namespace UnityEngine
{
    public class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint; }
    }
}
