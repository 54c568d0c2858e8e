/*
 * Extension method that finds an interface a type implements by name, returning null when absent.
 */
using System;

namespace ObreVik.Reflection
{
    public static class TypeExtensions
    {
        public static Type GetInterfaceExt(this Type aType, string aInterfaceTypeName)
        {
            return aType.GetInterface(aInterfaceTypeName);
        }
    }
}
