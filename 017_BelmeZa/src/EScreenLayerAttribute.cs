/*
 * Maps an enum value to a screen layer: an attribute on the value names the layer, and the
 * extension method resolves that name through the ScreenManager singleton.
 */
namespace BelmeZa
{
	using System;
	using Extension.Dotnet;

	/**
	 * Enumeration extension to retrieve a ScreenManager.Layer
	 */
	public class EScreenLayerAttribute : Attribute
	{
		public string m_Layer;

		public EScreenLayerAttribute(string aLayerName)
		{
			m_Layer = aLayerName;
		}
	}

	public static class EScreenLayerUtil
	{
		public static ScreenManager.Layer ToScreenLayer(this Enum aEnumeration)
		{
			EScreenLayerAttribute lAttribute = aEnumeration.GetAttributeExt<EScreenLayerAttribute>();
			
			// Gives null when the manager isn't instantiated yet or the value carries no
			// attribute.
			if(ScreenManager.IsInstantiated && lAttribute != null)
			{
				return ScreenManager.Instance.GetLayerByName(lAttribute.m_Layer);
			}

			return null;
		}

	}
}
