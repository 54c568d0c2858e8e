/*
 * Ordered log severity levels whose integer values index per-level tables and thresholds.
 */
namespace BelmeZa
{

    public enum LevelIndices
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4,
    };
}
