/*
 * Serializable progress record for one EPower: XP, mastered and seen flags, a forbidden date and a
 * legacy star count.
 */
using System;

[Serializable]
public class PowerProgressionData
{
    public EPower m_Power;
    public int m_PowerXP;
    public bool m_IsPowerMastered;
    public DateTime m_ForbiddenDateTime;
    public bool m_HasBeenSeen;
    /// <summary>
    /// Stars of old saves; 0 once converted to XP.
    /// </summary>
    public int m_StartCount;

    /// <summary>
    /// Leaves every field at its default, which makes the forbidden date DateTime.MinValue.
    /// </summary>
    public PowerProgressionData()
    {
    }

    public PowerProgressionData(EPower aPower, int aPowerXP, bool aIsPowerMastered, DateTime aForbiddenDateTime, bool aHasBeenSeen)
    {
        m_Power = aPower;
        m_PowerXP = aPowerXP;
        m_IsPowerMastered = aIsPowerMastered;
        m_ForbiddenDateTime = aForbiddenDateTime;
        m_HasBeenSeen = aHasBeenSeen;
    }

    /// <summary>
    /// Takes the forbidden date as DateTime ticks, and DateTime throws ArgumentOutOfRangeException
    /// outside its range. The mastered and seen flags stay false and m_StartCount stays 0.
    /// </summary>
    public PowerProgressionData(EPower aPower, int aPowerXP, long aForbiddenDateTicks)
    {
        m_Power = aPower;
        m_PowerXP = aPowerXP;
        m_ForbiddenDateTime = new DateTime(aForbiddenDateTicks);
    }
}
