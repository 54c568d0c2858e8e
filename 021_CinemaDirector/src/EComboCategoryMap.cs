/*
 * Lazily loads a shared EComboCategory-to-RData table from a referenced asset and offers typed
 * lookups plus a list of the filled entries.
 */
using BelmeZa;
using System.Collections.Generic;
public class EComboCategoryMap : EnumMapper<EComboCategory, RData>
{
	private static EComboCategoryMap m_Mapper = null;
	public static EComboCategoryMap Value
	{
		get
		{
			if(m_Mapper == null)
			{
				// If the loaded target is not this map type, the as cast leaves m_Mapper null, and
				// loading is retried on the next access.
				m_Mapper = new RData("387083fe33e0d5945a00a8ea168a3a11").target as EComboCategoryMap;	
			}
			return m_Mapper;
		}
	}
	public static RData GetValue(EComboCategory aKey)
	{
		return Value[aKey];
	}
	public static ComboCategoryData GetComboCategoryData(EComboCategory aKey)
	{
		RData aData = GetValue(aKey);
		if(RData.IsNullOrEmpty(aData))
		{
			return null;
		}
		return aData.target as ComboCategoryData;
	}
	
	public static List<RData> GetComboCategoryRDataList()
	{
		List<RData> aTemp = new List<RData>();
		// Skips None and empty entries, following Enum.GetValues order.
		foreach(EComboCategory aResult in System.Enum.GetValues(typeof(EComboCategory)))
		{
			if(aResult == EComboCategory.None)
				continue;
			
			if(!RData.IsNullOrEmpty(Value[aResult]))
			{
				aTemp.Add(Value[aResult]);
			}
		}
		return aTemp;
	}
}
