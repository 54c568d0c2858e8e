/*
 * Static facades over the current AppDomain, assembly lookup and CallContext. The AppDomain class
 * forwards event subscriptions and properties to System.AppDomain.CurrentDomain, so handlers added
 * here are registered on the real domain. AssemblyDomain checks whether a type exists by scanning
 * every loaded assembly, and CallContextUtils stores named values in the call context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security;

namespace ObreVik.Reflection
{
    [SecuritySafeCritical]
    public static class AppDomain
    {
        public static event EventHandler ProcessExit
        {
            add { System.AppDomain.CurrentDomain.ProcessExit += value; }
            remove { System.AppDomain.CurrentDomain.ProcessExit -= value; }
        }

        public static event EventHandler DomainUnload
        {
            add { System.AppDomain.CurrentDomain.DomainUnload += value; }
            remove { System.AppDomain.CurrentDomain.DomainUnload -= value; }
        }


        public static string FriendlyName
        {
            get { return System.AppDomain.CurrentDomain.FriendlyName; }
        }

        public static string DynamicDirectory
        {
            get { return System.AppDomain.CurrentDomain.DynamicDirectory; }
        }

        public static string BaseDirectory()
        {
            return System.AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    public class AssemblyDomain
    {
        public static IEnumerable<Assembly> GetAssemblies()
        {
            return System.AppDomain.CurrentDomain.GetAssemblies();
        }

        public static Assembly GetCallingAssembly()
        {
            return Assembly.GetCallingAssembly();
        }

        public static Assembly GetEntryAssembly()
        {
            // GetEntryAssembly returns null when the process was not started from a managed
            // executable; the fallback loads Unity's default script assembly by name and throws if
            // that assembly cannot be found.
            return Assembly.GetEntryAssembly() ?? Assembly.Load(new AssemblyName("Assembly-CSharp"));
        }

        public static bool TypeExists(string aTypeName)
        {
            foreach (var assembly in GetAssemblies())
            {
                // Assembly.GetType needs the namespace-qualified name, e.g. "System.Int32", and
                // returns null rather than throwing when the type is absent.
                if (assembly.GetType(aTypeName) != null)
                    return true;
            }

            // Keyword aliases such as "int" are not CLR type names, so the scan above misses them
            // and only the aliases listed here are accepted.
            switch (aTypeName)
            {
                case "byte":
                case "sbyte":
                case "char":
                case "short":
                case "ushort":
                case "int":
                case "uint":
                case "long":
                case "ulong":
                case "decimal":
                case "float":
                case "double":
                case "bool":
                case "string":
                    return true;
            }
            return false;
        }
    }

    public class CallContextUtils
    {
        public static object GetData(string aName)
        {
            // Returns null when nothing is stored under aName.
            return CallContext.GetData(aName);
        }

        public static void SetData(string aName, object aValue)
        {
            // Replaces any value already stored under the same name.
            CallContext.SetData(aName, aValue);
        }
    }
}
