using BelmeZa;

/// <summary>
/// The dialog data of each dialog.
/// </summary>
public class EDialogMap : EnumMapper<EDialog, RData>
{
    private static EDialogMap m_Mapper = null;

    public static EDialogMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("EnumMaps", "EDialogMap", typeof(EDialogMap)).target as EDialogMap;
            }
            return m_Mapper;
        }
    }

    /// <summary>
    /// Null when the entry is not a DialogData.
    /// </summary>
    public static DialogData GetDialogData(EDialog aKey)
    {
        return Value[aKey].target as DialogData;
    }
}
