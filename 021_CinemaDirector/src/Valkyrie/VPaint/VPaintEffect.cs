using UnityEngine;
using Valkyrie.VPaint;

namespace Valkyrie.VPaint
{
    /// <summary>
    /// Values are explicit so stored blend modes keep their meaning if entries are reordered.
    /// </summary>
    public enum VPaintBlendMode
    {
        Opaque = 0,     // final color will directly replace the base color
        Additive = 1,   // final color will add to the base color
        Multiply = 2,   // final color will multiply the base color
        Overlay = 3,    // final color will layer over the base color
    }

    /// <summary>
    /// Each value picks the adjustment an effect applies; the numbers are fixed for serialization.
    /// </summary>
    public enum VPaintActionType
    {
        HueShift            = 0,
        Saturation          = 1,
        Brightness          = 2,
        OpacityAdjustment   = 3,
        Contrast            = 4,
        TintColor           = 5,
    }
}
