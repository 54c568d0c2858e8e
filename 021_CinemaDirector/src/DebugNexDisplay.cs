/*
 * Enums naming debug display sections and the colours available for them.
 */
using UnityEngine;

public enum EDebugNexDisplaySection
{
    None = 0,
    System,
    Time,
    KnightEquipmentInfo,
    CombatInfo,
    GeneralDebugNex,
    Video,
    LegoID,
    Tutorial,
    BrightnessDebugNex,
    PowerDebugNex,
    MemoryProfiler,
    /// <summary>
    /// Total equals 12, the count of the members before it with None included.
    /// </summary>
    Total
}

public enum EDebugNexDisplayColor
{
    Default = 0,
    aqua,
    black,
    blue,
    brown,
    cyan,
    darkblue,
    fuchsia,
    green,
    grey,
    lightblue,
    lime,
    magenta,
    maroon,
    navy,
    olive,
    orange,
    purple,
    red,
    silver,
    teal,
    white,
    yellow,
}
