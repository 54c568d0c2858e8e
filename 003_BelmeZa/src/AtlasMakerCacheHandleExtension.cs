/*
 * Treats both a null reference and a null-object handle as having no usable handle.
 */
using BelmeZa.Extension.Dotnet;

namespace BelmeZa
{
	internal static class AtlasMakerCacheHandleExtension
	{
		internal static bool IsNullHandle<T>(this IAtlasMakerCacheHandle<T> aHandle) where T : class
		{
			return aHandle.IsNull() || (aHandle is NullAtlasMakerCacheHandle<T>);
		}
	}
}
