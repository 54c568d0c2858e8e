// Stand-in for the device clock plug-in that guards against clock changes: no device offset, the system clock is used.
using System;

public class UnbiasedTime
{
    private static UnbiasedTime s_Instance;
    private TimeSpan m_Offset = TimeSpan.Zero;

    public static UnbiasedTime Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UnbiasedTime();
            }
            return s_Instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now + m_Offset;
    }

    public DateTime UtcNow()
    {
        return DateTime.UtcNow + m_Offset;
    }

    /// <summary>
    /// The device reports no clock change here, so the offset stays zero.
    /// </summary>
    public void UpdateTimeOffset()
    {
        m_Offset = TimeSpan.Zero;
    }
}
