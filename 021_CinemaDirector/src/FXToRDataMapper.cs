/*
 * Lazily loads one shared EFX-to-RData mapper on first access to Value and looks up RData by key
 * through it.
 */
using BelmeZa;

public class FXToRDataMapper : EnumMapper<EFX, RData>
{
	static FXToRDataMapper m_Mapper = null;
	public static FXToRDataMapper Value
	{
		get
		{
			if (m_Mapper == null)
				m_Mapper = new RData("5a7d0000770275c4c82cb5abba5b9655").target as FXToRDataMapper;
			return m_Mapper;
		}
	}
	
	public static RData GetValue(EFX aKey)
	{
		return Value[aKey];
	}
}
