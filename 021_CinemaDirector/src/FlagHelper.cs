/// <summary>
/// Bit-flag helpers: ContainsFlag is true if any mask bit is set (5 with 6 gives true); RemoveFlag
/// clears mask bits in place.
/// </summary>
public class FlagHelper
{
    public static bool ContainsFlag(int aFlags, int aFlagToContain)
    {
        return ((aFlags & aFlagToContain) != 0);
    }

    public static void RemoveFlag(ref int aFlags, int aFlagsToRemove)
    {
        aFlags = aFlags & ~aFlagsToRemove;
    }
}
