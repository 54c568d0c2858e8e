/*
 * Maps each shop type to an RData reference for its shop asset; the mapper asset itself is loaded
 * on first access and then cached in a static field.
 */
using BelmeZa;

public class eShopDataMapper : EnumMapper<EShopType, RData>
{
    private static eShopDataMapper m_Mapper = null;
    public static eShopDataMapper Value
    {
        get
        {
            if (m_Mapper == null)
                m_Mapper = new RData("3fa1c05bc0927b6478a4e87ee3a117a8").target as eShopDataMapper;

            return m_Mapper;
        }
    }

    public static RData GetValue(EShopType aKey)
    {
        return Value[aKey];
    }
}
