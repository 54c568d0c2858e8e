using BelmeZa;

/// <summary>
/// Maps each EMissionEvent to its battle event asset (Resources "Maps/EMissionEventMap").
/// </summary>
public class EMissionEventMap : EnumMapper<EMissionEvent, RData>
{
    private static EMissionEventMap m_Mapper = null;

    public static EMissionEventMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("Maps", "EMissionEventMap", typeof(EMissionEventMap)).target as EMissionEventMap;
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EMissionEvent aKey)
    {
        return Value[aKey];
    }
}
