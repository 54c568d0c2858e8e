// Engine stand-in: no layout is computed, so the last rect is the engine's layout-pass placeholder (0, 0, 1, 1).
namespace UnityEngine
{
    public class GUILayoutUtility
    {
        public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
    }
}
