/*
 * Declares text-rendering enums for overflow handling, render and masking options, tag units and
 * value types, texture mapping, caret side, element kind and distance-transform event stages.
 */
using UnityEngine;


namespace TMPro
{
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page }

    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }

    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 }

    public enum MaskingOffsetMode { Percentage, Pixel }


    public enum TagUnits
    {
        Pixels      = 0,
        FontUnits   = 1,
        Percentage  = 2
    }


    /// <summary>
    /// Each non-zero value is a distinct bit, so values can be combined.
    /// </summary>
    public enum TagType
    {
        None        = 0x0,
        NumericalValue  = 0x1,
        StringValue = 0x2,
        ColorValue  = 0x4
    }


    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect }

    public enum CaretPosition { None, Left, Right }

    public enum TMP_TextElementType { Character, Sprite }

    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }
}
