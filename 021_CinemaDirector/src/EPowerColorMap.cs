using BelmeZa;

/// <summary>
/// PowerColorMap is the mapper that links each power color to its data
/// </summary>
public class EPowerColorMap : EnumMapper<EPowerColor, RData>
{
	private static EPowerColorMap m_Mapper;

	public static new EPowerColorMap Value
	{
		get
		{
			// Loaded lazily on first access and cached; if the lookup yields no EPowerColorMap, it
			// stays null and reloads next call.
			if (m_Mapper == null)
			{
				m_Mapper = new RData("f112caf47bd23c849baa47c2ccbf7ac2").target as EPowerColorMap;
			}
			return m_Mapper;
		}
	}

	public static new RData GetValue(EPowerColor aKey)
	{
		return Value[aKey];
	}
	
	public static PowerColorData GetPowerColorData(EPowerColor aKey)
	{
		if (Value[aKey].target != null)
		{
			return Value[aKey].target as PowerColorData;
		}
		return null;
	}
}
