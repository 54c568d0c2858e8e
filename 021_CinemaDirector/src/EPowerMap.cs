/*
 * Lazily loads a shared EPower-to-RData table from a referenced asset and offers typed power data
 * lookups plus a list of the filled entries.
 */
using BelmeZa;
using System.Collections.Generic;
public class EPowerMap : EnumMapper<EPower, RData>
{
	private static EPowerMap m_Mapper = null;
	public static EPowerMap Value
	{
		get
		{
			if(m_Mapper == null)
			{
				m_Mapper = new RData("02bf6f5a6ea7e0d4a903c7ff6b4c1165").target as EPowerMap;	
			}
			return m_Mapper;
		}
	}
	public static RData GetValue(EPower aKey)
	{
		return Value[aKey];
	}
	public static GenericPowerData GetPowerData(EPower aKey)
	{
		RData aData = GetValue(aKey);
		if(RData.IsNullOrEmpty(aData))
		{
			return null;
		}
		// Returns null both for empty entries and for targets that are not GenericPowerData.
		return aData.target as GenericPowerData;
	}
	
	public static List<RData> GetPowerRDataList()
	{
		List<RData> aTemp = new List<RData>();
		foreach(EPower aResult in System.Enum.GetValues(typeof(EPower)))
		{
			if(aResult == EPower.NONE)
				continue;
			
			if(!RData.IsNullOrEmpty(Value[aResult]))
			{
				aTemp.Add(Value[aResult]);
			}
		}
		return aTemp;
	}
}
