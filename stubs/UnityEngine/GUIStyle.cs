// Engine stand-in: a GUI style keeping its values; CalcSize/CalcHeight estimate text size per character.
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
        public float lineHeight { get { return (fontSize > 0 ? fontSize : 13) * 1.2f; } }

        // Each character is taken as half the font size wide; each line as lineHeight high.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) if (l.Length > longest) longest = l.Length;
            float w = fixedWidth > 0f ? fixedWidth : longest * (fontSize > 0 ? fontSize : 13) * 0.5f + padding.horizontal;
            float h = fixedHeight > 0f ? fixedHeight : lines.Length * lineHeight + padding.vertical;
            return new Vector2(w, h);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f) return fixedHeight;
            float charWidth = (fontSize > 0 ? fontSize : 13) * 0.5f, inner = width - padding.horizontal;
            int lines = 0;
            foreach (string l in (content.text ?? "").Split('\n'))
                lines += wordWrap && inner > charWidth ? System.Math.Max(1, (int)System.Math.Ceiling(l.Length * charWidth / inner)) : 1;
            return lines * lineHeight + padding.vertical;
        }

        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }
}
