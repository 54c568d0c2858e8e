// Engine stand-in: a layout option (fixed/min/max size or stretching) given to GUILayout controls.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }

        internal readonly Type type;
        internal readonly object value;

        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }
}
