// Engine stand-in: a GUI style keeping its values.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
        }

        // A string names a style of the current skin, as in the engine.
        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

        /// <summary>
        /// A new style on every read here, whereas Unity returns one shared instance.
        /// </summary>
        public static GUIStyle none { get { return new GUIStyle(); } }

        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();

        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }
}
