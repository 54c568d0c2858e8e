/*
 * Reflection and formatting shortcuts as extension methods. They cover string.Format, the
 * attribute on an enum value's field, a type's static properties and methods whether public or
 * not, and custom attributes cast to one type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BelmeZa.Extension.Dotnet
{
   public static class DotnetExtensions
   {
      public static string FormatExt(this string aFormat, params object[] aArgs)
      {
         return string.Format(aFormat, aArgs);
      }

      /// <summary>
      /// The first T attribute on the enum value's field, or null.
      /// </summary>
      public static T GetAttributeExt<T>(this Enum aValue) where T : Attribute
      {
         // ToString gives the field name only for a defined single value. A combined flags value
         // ("A, B") or an undefined number finds no field, so the result is null.
         FieldInfo lField = aValue.GetType().GetField(aValue.ToString());
         return lField == null ? null : (T)Attribute.GetCustomAttribute(lField, typeof(T));
      }

      public static PropertyInfo[] GetStaticPropertiesExt(this Type aType)
      {
         // Without FlattenHierarchy, only statics declared on the type itself are returned, not
         // those of its base types.
         return aType.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      }

      public static MethodInfo[] GetStaticMethodsExt(this Type aType)
      {
         return aType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      }

      public static T[] GetCustomAttributesExt<T>(this MemberInfo aMember, bool aInherit) where T : Attribute
      {
         return aMember.GetCustomAttributes(typeof(T), aInherit).Cast<T>().ToArray();
      }
   }
}
