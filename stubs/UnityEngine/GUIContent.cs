// Engine stand-in: text, image and tooltip of a GUI control.
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() : this("") { }
        public GUIContent(string text) : this(text, null, "") { }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }
    }
}
