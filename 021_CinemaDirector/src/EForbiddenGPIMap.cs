using BelmeZa;

/// <summary>
/// The data of each forbidden GPI.
/// </summary>
public class EForbiddenGPIMap : EnumMapper<EForbiddenGPI, RData>
{
    private static EForbiddenGPIMap m_Mapper = null;

    public static EForbiddenGPIMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("EnumMaps", "EForbiddenGPIMap", typeof(EForbiddenGPIMap)).target as EForbiddenGPIMap;
            }
            return m_Mapper;
        }
    }

    /// <summary>
    /// Null when the entry is not a forbidden GPI's data.
    /// </summary>
    public static ForbiddenGPIData GetForbiddenGPIData(EForbiddenGPI aKey)
    {
        return Value[aKey].target as ForbiddenGPIData;
    }
}
