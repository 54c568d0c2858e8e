using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using ObreVik.Reflection;

namespace ObreVik
{
	public static class ReflectionUtil
	{
		/// <summary>
		/// Iterate through all types of available assemblies
		/// </summary>
		/// <param name="aProcessType">Callback method called for every type, including types couldn't be loaded</param>
		public static void IterateTypes(Action<Assembly, Type, Exception> aProcessType)
		{
			// Null assemblies are skipped. The callback must cope with entries that hold a loader
			// exception and a null type.
			if (aProcessType == null) {
				throw new ArgumentNullException("aProcessType");
			}
			foreach (var lAssembly in AssemblyDomain.GetAssemblies()) {
				if (lAssembly == null) {
					continue;
				}
				IterateTypes(lAssembly, aProcessType);
			}
		}

		/// <summary>
		/// Iterate through all types of a specific assembly
		/// </summary>
		/// <param name="aAssembly">The assembly to loop</param>
		/// <param name="aProcessType">Callback method called for every type, including types couldn't be loaded</param>
		public static void IterateTypes(Assembly aAssembly, Action<Assembly, Type, Exception> aProcessType)
		{
			if (aAssembly == null) {
				throw new ArgumentNullException("aAssembly");
			}
			if (aProcessType == null) {
				throw new ArgumentNullException("aProcessType");
			}
			// Unlike AvailableTypes, this method checks its arguments before any type is loaded.
			foreach (var lTypeItem in AvailableTypes(aAssembly)) {
				aProcessType(aAssembly, lTypeItem.type, lTypeItem.loaderException);
			}
		}

		/// <summary>
		/// Fetch the first type answering to the validator
		/// </summary>
		/// <param name="aAssembly">The assembly to search</param>
		/// <param name="aTypeValidator">A callback function defining if an item is a match. It will be called (almost) for every type of the assembly</param>
		/// <returns>The first matching type, or null.</returns>
		public static Type FindFirstMatchingType(Assembly aAssembly, Predicate<Type> aTypeValidator)
		{
			foreach (var lTypeItem in AvailableTypes(aAssembly)) {
				// Entries holding only a loader exception have no type, so they never reach the
				// validator.
				if (lTypeItem.type != null && aTypeValidator(lTypeItem.type)) {
					return lTypeItem.type;
				}
			}
			return null;
		}

		/// <summary>
		/// Fetch the names of all available types
		/// </summary>
		/// <returns>A lazy enumerator</returns>
		public static IEnumerable<TypeItem> AvailableTypes()
		{
			foreach (var lAssembly in ObreVik.Reflection.AssemblyDomain.GetAssemblies()) {
				if (lAssembly == null) {
					continue;
				}
				foreach (var lType in AvailableTypes(lAssembly)) {
					yield return lType;
				}
			}
		}

		/// <summary>
		/// Fetch the names of all types of an assembly
		/// </summary>
		/// <param name="aAssembly">The assembly to loop</param>
		/// <returns>A lazy enumerator</returns>
		public static IEnumerable<TypeItem> AvailableTypes(Assembly aAssembly)
		{
			// As an iterator, nothing here runs until the first MoveNext, not even the
			// null-assembly check.
			Type[] lAssemblyTypes;
			Exception[] lLoaderExceptions;
			SafeGetTypes(aAssembly, out lAssemblyTypes, out lLoaderExceptions);
			// When both arrays have equal length, index i pairs a type with its exception. E.g.
			// types [A, null, B] and exceptions [null, E, null] give (A, -), (-, E), (B, -).
			if ((lAssemblyTypes != null) && (lLoaderExceptions != null) && (lAssemblyTypes.Length == lLoaderExceptions.Length)) {
				for (int i = 0; i < lAssemblyTypes.Length; i++) {
					if ((lAssemblyTypes[i] == null) && (lLoaderExceptions[i] == null)) {
						continue;
					}
					yield return new TypeItem(aAssembly, lAssemblyTypes[i], lLoaderExceptions[i]);
				}
				// Stops here so the unpaired loops below do not yield the same entries a second
				// time.
				yield break;
			}
			// On the normal path GetTypes succeeded and the exception array is null, so every type
			// is yielded with no exception.
			if (lAssemblyTypes != null) {
				for (int i = 0; i < lAssemblyTypes.Length; i++) {
					if (lAssemblyTypes[i] == null) {
						continue;
					}
					yield return new TypeItem(aAssembly, lAssemblyTypes[i], null);
				}
			}
			if (lLoaderExceptions != null) {
				for (int i = 0; i < lLoaderExceptions.Length; i++) {
					if (lLoaderExceptions[i] == null) {
						continue;
					}
					yield return new TypeItem(aAssembly, null, lLoaderExceptions[i]);
				}
			}
		}

		private static void SafeGetTypes(Assembly aAssembly, out Type[] aAssemblyTypes, out Exception[] aLoaderExceptions)
		{
			if (aAssembly == null) {
				throw new ArgumentNullException("aAssembly");
			}
			aAssemblyTypes = null;
			aLoaderExceptions = null;
			// A partial load is kept. Types that did load are still returned, and failures come
			// back through the exception array.
			try {
				aAssemblyTypes = aAssembly.GetTypes();
			}
			catch(ReflectionTypeLoadException ex) {
				aAssemblyTypes		= ex.Types;
				aLoaderExceptions	= ex.LoaderExceptions;
			}
		}

		public static Type GetType(String aTypeName, bool aThrowOnError = false, bool aIgnoreCase = true)
		{
			// Without an assembly-qualified name, only this assembly and mscorlib are searched. By
			// default, case is ignored and an unknown name returns null.
			return Type.GetType(aTypeName, aThrowOnError, aIgnoreCase);
		}
	}

	public struct TypeItem
	{
		public Assembly		typeAssembly;
		public Type			type;
		public Exception	loaderException;

		public TypeItem(Assembly aTypeAssembly, Type aType, Exception aLoaderException)
		{
			typeAssembly		= aTypeAssembly;
			type				= aType;
			loaderException		= aLoaderException;
		}
	}
}
