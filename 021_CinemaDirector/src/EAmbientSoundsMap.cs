/*
 * Maps each EAmbientSounds value to its SoundBankInfo, loaded from the EnumMaps asset on first use
 * and cached in a static field.
 */
using BelmeZa;

/// <summary>
/// The sound bank of each ambient loop.
/// </summary>
public class EAmbientSoundsMap : EnumMapper<EAmbientSounds, SoundBankInfo>
{
    private static EAmbientSoundsMap m_Mapper = null;

    public static EAmbientSoundsMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                // If the load or the cast yields null, the next access tries again.
                m_Mapper = new RData("EnumMaps", "EAmbientSoundsMap", typeof(EAmbientSoundsMap)).target as EAmbientSoundsMap;
            }
            return m_Mapper;
        }
    }

    public static SoundBankInfo GetValue(EAmbientSounds aKey)
    {
        return Value[aKey];
    }
}
