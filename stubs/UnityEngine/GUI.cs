// Engine stand-in: immediate-mode GUI that keeps its state and draws nothing; buttons are never clicked,
// windows run their function once.
namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin s_Skin;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Created on first read wherever it is called here, whereas Unity throws when GUI.skin is
        /// read outside OnGUI.
        /// </summary>
        public static GUISkin skin
        {
            get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
            set { s_Skin = value; }
        }

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }

        public static bool Button(Rect position, string text) { return false; }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { func(id); return clientRect; }
        public static void DragWindow(Rect position) { }
    }
}
