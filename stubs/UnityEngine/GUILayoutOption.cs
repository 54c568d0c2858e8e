// Engine stand-in: a layout option given to GUILayout controls (nothing is laid out, so it holds nothing).
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }
}
