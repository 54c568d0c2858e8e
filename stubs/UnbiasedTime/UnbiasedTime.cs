// Stand-in for the device clock plug-in that guards against clock changes: no device offset, the system clock is used.
using System;

public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();

    public DateTime Now()
    {
        return DateTime.Now;
    }

    public DateTime UtcNow()
    {
        return DateTime.UtcNow;
    }

    /// <summary>
    /// The device reports no clock change here, so there is no offset to update.
    /// </summary>
    public void UpdateTimeOffset()
    {
    }
}
