// Engine stand-in: a set of named GUI styles (box, button, label, window, toggle, textfield, textarea + customStyles).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds seven built-in styles plus customStyles; Unity also has slider, scrollbar and scroll
    /// view styles, which here log a warning and give GUIStyle.none.
    /// </summary>
    public sealed class GUISkin : ScriptableObject
    {
        static GUIStyle Make(string name, Color text) { GUIStyle s = new GUIStyle { name = name }; s.normal.textColor = text; return s; }

        public GUIStyle box { get; set; } = Make("box", new Color(0.8f, 0.8f, 0.8f));
        public GUIStyle button { get; set; } = Make("button", new Color(0.9f, 0.9f, 0.9f));
        public GUIStyle label { get; set; } = Make("label", new Color(0.9f, 0.9f, 0.9f));
        public GUIStyle window { get; set; } = Make("window", Color.white);
        public GUIStyle toggle { get; set; } = Make("toggle", new Color(0.9f, 0.9f, 0.9f));
        public GUIStyle textField { get; set; } = Make("textfield", new Color(0.8f, 0.8f, 0.8f));
        public GUIStyle textArea { get; set; } = Make("textarea", new Color(0.8f, 0.8f, 0.8f));
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { box, button, label, window, toggle, textField, textArea })
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return Array.Find(customStyles, s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "' " + (Event.current != null ? Event.current.type.ToString() : "<called outside OnGUI>"));
            return GUIStyle.none;
        }
    }
}
