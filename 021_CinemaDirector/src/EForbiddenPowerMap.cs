using BelmeZa;

/// <summary>
/// The power data of each forbidden power.
/// </summary>
public class EForbiddenPowerMap : EnumMapper<EForbiddenPower, RData>
{
    private static EForbiddenPowerMap m_Mapper = null;

    public static EForbiddenPowerMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("EnumMaps", "EForbiddenPowerMap", typeof(EForbiddenPowerMap)).target as EForbiddenPowerMap;
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EForbiddenPower aKey)
    {
        return Value[aKey];
    }

    /// <summary>
    /// Null when the entry is not a power's data.
    /// </summary>
    public static GenericPowerData GetForbiddenPowerData(EForbiddenPower aKey)
    {
        return Value[aKey].target as GenericPowerData;
    }
}
