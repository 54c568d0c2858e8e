// Engine stand-in: layer bit mask; layer names are the engine's built-in ones, and hosts/tests may name
// the project's own layers in LayerMask.layerNames (32 slots, null = unnamed).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName); }
    }
}
