/*
 * Maps each EMusic value to the RData of its sound bank, loaded from the EnumMaps asset on first
 * access and then cached.
 */
using BelmeZa;

/// <summary>
/// The sound bank of each music.
/// </summary>
public class EMusicMap : EnumMapper<EMusic, RData>
{
    private static EMusicMap m_Mapper = null;

    public static EMusicMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("EnumMaps", "EMusicMap", typeof(EMusicMap)).target as EMusicMap;
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EMusic aKey)
    {
        return Value[aKey];
    }
}
